using static WelraDex.GF;

namespace WelraDex
{
    public class HexagonAPI : WMSMapProvider
    {
        public HexagonAPI(ImportData importData) : base(importData)
        {
            SetMapTypeFromLocation();
        }

        public override int ZoomModifier()
        {
            return 0;
        }

        public void SetMapTypeFromLocation()
        {
            mapStyle = "HxGN_Imagery";
        }
    }
}
