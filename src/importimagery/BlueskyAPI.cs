/*
 * Configures a WMS-based map provider with an empty style and no zoom adjustment.
 */
using static WelraDex.GF;

namespace WelraDex
{
    public class BlueskyAPI : WMSMapProvider
    {
        public BlueskyAPI(ImportData importData) : base(importData)
        {
            mapStyle = "";
        }

        public override int ZoomModifier()
        {
            return 0;
        }
    }
}
