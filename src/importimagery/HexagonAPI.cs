/*
 * Configures a WMS-based map provider that requests one fixed imagery style and keeps the
 * configured zoom level unchanged.
 */
using static WelraDex.GF;

namespace WelraDex
{
    public class HexagonAPI : WMSMapProvider
    {
        public HexagonAPI(ImportData importData) : base(importData)
        {
            SetMapStyle();
        }

        public override int ZoomModifier()
        {
            return 0;
        }

        public void SetMapStyle()
        {
            mapStyle = "HxGN_Imagery";
        }
    }
}
