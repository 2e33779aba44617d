/*
 * Configures a WMS-based map provider with an empty style that raises the configured zoom level by
 * one.
 */
using Autodesk.Revit.DB;
using static WelraDex.GF;

namespace WelraDex
{
    public class NearmapAPI : WMSMapProvider
    {
        public NearmapAPI(ImportData importData) : base(importData)
        {
            mapStyle = "";
        }

        public override int ZoomModifier()
        {
            return 1;
        }
    }
}
