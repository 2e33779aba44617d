using System;

namespace WelraDex
{
    /// <summary>
    /// Event arguments carrying an ImportData, plus a settable IsCancelled flag for handlers.
    /// </summary>
    public class ImportDataArgs : EventArgs
    {
        public bool IsCancelled { get; set; }
        public ImportData ImportData { get; private set; }

        public ImportDataArgs(ImportData importData) {
            ImportData = importData;
        }
    }
}
