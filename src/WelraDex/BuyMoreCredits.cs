/*
 * Revit command that calls GF.OpenBuyCredits when run, without opening any transaction.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace WelraDex
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class BuyMoreCredits : IExternalCommand
    {
        public Result Execute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
          

            GF.OpenBuyCredits();


            // Succeeded is returned unconditionally; an exception from the call leaves Execute
            // instead.
            return Result.Succeeded;
        }
    }
}
