/*
 * Builds WMS-style static map requests that describe each tile by a bounding box around a centre
 * point instead of a centre coordinate. Cache files are named by hashing the import source, style,
 * coordinates, zoom and tile size, and always get a jpg extension.
 */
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
            // sizeInternal comes from CalcTileSize; before that call it is 0 and the box collapses
            // to the centre point.
            url += "&bbox=" + BboxString(centerPoint);
            url += "&zoom=" + GetZoom();
            url += "&size=" + tileSize;
            url += "&token=" + jwt;

            return url;
        }

        public override string TileFileName(XYZ point)
        {
            double[] latlng = importData.siteConverter.LatLngFromPoint(point);
            double lat = latlng[0], lng = latlng[1];
            string fileName = importData.source.ToString() + mapStyle + lng + lat + GetZoom() + tileSize;
            return Constants.CACHE_DIR + "\\" + GF.MD5Hash(fileName) + "." + ImageFormat;
        }

        protected string BboxString(XYZ centerPoint)
        {
            double lat1, lng1, lat2, lng2;

            var xExtent = new XYZ(sizeInternal, 0, 0);
            var yExtent = new XYZ(0, sizeInternal, 0);

            // Corners of a square of side sizeInternal. Example: centre (0,0) and size 100 gives
            // SW (-50,-50) and EN (50,50).
            var SW = centerPoint.Subtract(xExtent.Divide(2.0).Add(yExtent.Divide(2.0)));
            var EN = centerPoint.Add(xExtent.Divide(2.0).Add(yExtent.Divide(2.0)));

            var cvt = importData.siteConverter;
            var ll = cvt.LatLngFromPoint(SW);
            lng1 = ll[1];
            lat1 = ll[0];
            ll = cvt.LatLngFromPoint(EN);
            lng2 = ll[1];
            lat2 = ll[0];

            // The order is west longitude, south latitude, east longitude, north latitude.
            return lng1.ToString(CultureInfo.InvariantCulture) + ","
                + lat1.ToString(CultureInfo.InvariantCulture) + ","
                + lng2.ToString(CultureInfo.InvariantCulture) + ","
                + lat2.ToString(CultureInfo.InvariantCulture);
        }
    }

}
