/*
 * Picks an imagery provider from user settings and holds the state every provider shares: zoom,
 * tile size, access token and style. The base constructor fixes the zoom and creates the cache
 * folder. CalcTileSize must run before the derived sizes are read. Subclasses supply the style,
 * the cache file name and any zoom shift. GetTileFromCache and TilePath both go through
 * TileFileName and GetZoom, so overriding either changes both the cache key and the request.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Globalization;

namespace WelraDex
{
    public class StaticMapProvider
    {
        /// <summary>
        /// Pixel width of a tile; the constructor copies it into tileSize.
        /// </summary>
        protected const int MAX_RESOLUTION = 1280;
      

        public string jwt, mapStyle;
        public double tileSize, sizeInternal, materialSize;
        protected int zoom;
        protected ImportData importData;

        public static StaticMapProvider Create(ImportData importData)
        {
            string source = Properties.Imagery.Default.source;
            StaticMapProvider mapProvider = null;
            switch (source)
            {
                case "Hexagon":
                    mapProvider = new HexagonAPI(importData);
                    break;
                case "Bluesky":
                    // A Bluesky setting is rewritten to Mapbox in the stored settings and is
                    // served by MapboxAPI.
                    Properties.Imagery.Default.source = "Mapbox";
                    mapProvider = new MapboxAPI(importData);
                    break;
                case "Nearmap":
                    mapProvider = new NearmapAPI(importData);
                    break;
                case "Mapbox":
                    mapProvider = new MapboxAPI(importData);
                    break;
                default:
                    Logger.Log("Invalid Imagery source: " + source, Logger.Type.DEBUG);
                    throw new ImportErrorException();
            }
            return mapProvider;
            
        }

        protected Dictionary<string, int> ZoomValues = new Dictionary<string, int>()
        {
            {"Max", 20},
            {"High", 19},
            {"Medium", 18},
            {"Low", 17}
        };

        public StaticMapProvider(ImportData importData)
        {
            this.importData = importData;

            jwt = null;

            // ZoomModifier is virtual and is called from the base constructor, so an override runs
            // before the subclass constructor body and must not use that subclass's fields. An
            // unknown zoom setting throws KeyNotFoundException.
            zoom = ZoomValues[Properties.Imagery.Default.zoom] + ZoomModifier();
            tileSize = MAX_RESOLUTION;

            System.IO.Directory.CreateDirectory(Constants.CACHE_DIR);
        }

        public virtual int ZoomModifier() { return 0; }

        public void CalcTileSize()
        {
            // Math.Cos takes radians, so Latitude is used as radians. Example at latitude 0 and
            // zoom 19: 156543.03392 / 524288 ≈ 0.2986 m per pixel, times 1280 pixels ≈ 382 m per
            // tile.
            double metersPerPixel = 156543.03392 * Math.Cos(importData.site.Latitude)/Math.Pow(2, zoom);
            sizeInternal = (metersPerPixel * tileSize).ToInternalUnits(UnitTypeId.Meters);
            materialSize = sizeInternal.FromInternalUnits(UnitTypeId.Inches);
        }

        public string GetTileFromCache(XYZ point)
        {
            string file = TileFileName(point);
            // Returns null when no cached tile exists, so the caller must fetch it.
            return System.IO.File.Exists(file) ? file : null;
        }

        public virtual string TileFileName(XYZ point) { return ""; }

        protected virtual int GetZoom() { return zoom; }



        public virtual string TilePath(XYZ centerPoint = null)
        {
            if(centerPoint == null)
            {
                centerPoint = new XYZ(0, 0, 0);
            }

            double[] latlng = importData.siteConverter.LatLngFromPoint(centerPoint);
            // Invariant culture keeps a dot as the decimal separator in the query string.
            var lat = latlng[0].ToString(CultureInfo.InvariantCulture);
            var lng = latlng[1].ToString(CultureInfo.InvariantCulture);

            string url = "/pm/api/v3/staticmap";
            url += "?style=" + mapStyle;
            url += "&lng=" + lng;
            url += "&lat=" + lat;
            url += "&zoom=" + GetZoom();
            url += "&size=" + tileSize;
            url += "&token=" + jwt;

            return url;
        }
    }
}
