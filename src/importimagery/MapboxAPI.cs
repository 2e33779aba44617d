/*
 * Requests static imagery centred on a point, taking its style identifier from the user's map
 * setting and its cache file extension from that identifier. The cache file name hashes the style,
 * coordinates, zoom and tile size, and the zoom it reports is one below the configured level.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using static WelraDex.GF;

namespace WelraDex
{
    public class MapboxAPI : StaticMapProvider
    {
        Dictionary<string, string> MapStyles = new Dictionary<string, string>(){
            {"Recent","ciode6t5k0081aqm7k06dod4v"},
            {"Vivid","civcz7lxq00582imkp0x9pm5d"},
            {"Street","cinvyusn9001ib5nn4mzclslo"},
            {"Terrain","cinvzwtia001hb4nplxp8htn3"},
            {"Premium", "cis9un3vw00402yqngmmi6dk6"}
        };

        /// <summary>
        /// Keyed by style identifier rather than display name, so a style added to MapStyles needs
        /// an entry here too, or TileFileName throws.
        /// </summary>
        Dictionary<string, string> ImageFormats = new Dictionary<string, string>(){
            {"ciode6t5k0081aqm7k06dod4v", "jpg"},
            {"civcz7lxq00582imkp0x9pm5d", "jpg"},
            {"cinvyusn9001ib5nn4mzclslo", "png"},
            {"cinvzwtia001hb4nplxp8htn3", "png"},
            {"cis9un3vw00402yqngmmi6dk6", "jpg"}
        };

        public MapboxAPI(ImportData importData) : base(importData)
        {
            // Throws KeyNotFoundException if the setting is not one of the five names above.
            mapStyle = MapStyles[Properties.Imagery.Default.map];
        }

        public override string TileFileName(XYZ point)
        {
            double[] latlng = importData.siteConverter.LatLngFromPoint(point);
            double lat = latlng[0], lng = latlng[1];
            string fileName = "MB" + mapStyle + lng + lat + GetZoom() + tileSize;
            var extension = ImageFormats[this.mapStyle];
            return Constants.CACHE_DIR + "\\" + MD5Hash(fileName) + "." + extension;
        }

        protected override int GetZoom()
        {
            // Example: "High" stores zoom 19, so requests and cache names use 18.
            return zoom - 1;
        }

    }
}
