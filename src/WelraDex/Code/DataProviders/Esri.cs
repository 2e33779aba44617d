namespace WelraDex
{
    /// <summary>
    /// Feature provider for the Microsoft building footprints.
    /// </summary>
    class Esri : FeatureProvider
    {
        /// <summary>
        /// Creates the Microsoft building footprints provider for the given import type.
        /// </summary>
        public Esri(ImportType type, Sources source) : base(type, source)
        {
        }
    }
}
