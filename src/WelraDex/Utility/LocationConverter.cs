using System;
using Autodesk.Revit.DB;

namespace WelraDex
{
    /// <summary>
    /// Converts between latitude/longitude (degrees) and model points (internal units) around a site:
    /// the site's latitude/longitude is the origin, +X points east and +Y north. An equirectangular
    /// projection about the site on a sphere of the Earth's radius.
    /// </summary>
    public class LocationConverter
    {
        /// <summary>
        /// The Earth's radius in meters (WGS 84 semi-major axis).
        /// </summary>
        private const double EARTH_RADIUS = 6378137;

        private readonly double siteLat;
        private readonly double siteLng;
        private readonly double feetPerDegreeLat;
        private readonly double feetPerDegreeLng;

        /// <param name="site">The site; Revit keeps its latitude and longitude in radians.</param>
        public LocationConverter(SiteLocation site)
        {
            siteLat = site.Latitude / Constants.RADIAN_DEGREE;
            siteLng = site.Longitude / Constants.RADIAN_DEGREE;

            feetPerDegreeLat = EARTH_RADIUS.ToInternalUnits(UnitTypeId.Meters) * Constants.RADIAN_DEGREE;
            feetPerDegreeLng = feetPerDegreeLat * Math.Cos(site.Latitude);
        }

        /// <summary>
        /// The model point (internal units, Z = 0) of a latitude and longitude in degrees.
        /// </summary>
        public XYZ PointFromLatLng(double lat, double lng)
        {
            return new XYZ((lng - siteLng) * feetPerDegreeLng, (lat - siteLat) * feetPerDegreeLat, 0);
        }

        /// <summary>
        /// The latitude and longitude in degrees, { lat, lng }, of a model point (internal units).
        /// </summary>
        public double[] LatLngFromPoint(XYZ point)
        {
            return new double[] { siteLat + point.Y / feetPerDegreeLat, siteLng + point.X / feetPerDegreeLng };
        }
    }
}
