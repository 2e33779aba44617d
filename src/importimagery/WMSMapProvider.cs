using Autodesk.Revit.DB;
using System.Globalization;

namespace WelraDex
{
    public class WMSMapProvider : StaticMapProvider
    {
        protected const string ImageFormat = "jpg";

        public WMSMapProvider(ImportData importData) : base(importData) { }

        public override string TilePath(XYZ centerPoint = null)
        {
            if (centerPoint == null)
            {
                centerPoint = new XYZ(0, 0, 0);
            }

            string url = "/pm/api/v3/staticmap";
            url += "?style=" + mapStyle;
            url += "&bbox=" + BboxString(centerPoint);
            url += "&zoom=" + GetZoom();
            url += "&size=" + tileSize;
            url += "&token=" + jwt;

            return url;
        }

        public override string TileFileName(XYZ point)
        {
            double[] latlng = importData.siteConverter.LatLngFromPoint(point);
            double lng = latlng[0], lat = latlng[1];
            string fileName = importData.source.ToString() + mapStyle + lat + lng + GetZoom() + tileSize;
            return Constants.CACHE_DIR + "\\" + GF.MD5Hash(fileName) + "." + ImageFormat;
        }

        protected string BboxString(XYZ centerPoint)
        {
            double lat1, lng1, lat2, lng2;

            var outExtent = new XYZ(sizeInternal, 0, 0);
            var inExtent = new XYZ(0, sizeInternal, 0);

            var SW = centerPoint.Subtract(outExtent.Divide(2.0).Add(inExtent.Divide(2.0)));
            var EN = centerPoint.Add(outExtent.Divide(2.0).Add(inExtent.Divide(2.0)));

            var cvt = importData.siteConverter;
            var ll = cvt.LatLngFromPoint(SW);
            lat1 = ll[1];
            lng1 = ll[0];
            ll = cvt.LatLngFromPoint(EN);
            lat2 = ll[1];
            lng2 = ll[0];

            return lat1.ToString(CultureInfo.InvariantCulture) + ","
                + lng1.ToString(CultureInfo.InvariantCulture) + ","
                + lat2.ToString(CultureInfo.InvariantCulture) + ","
                + lng2.ToString(CultureInfo.InvariantCulture);
        }
    }

}
