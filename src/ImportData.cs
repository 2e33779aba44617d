/*
 * Holds the state of one import: the Revit document and application, the site location and its
 * converter, parsed nodes, ways and relations keyed by id, and the bounds of a picked topo
 * element. SetDocumentToActive reads document and site from uiApp, so uiApp must be assigned
 * before it runs, and it must run before SiteBbox. SiteBbox asks the user to pick a toposurface
 * and may switch to its host. It then stores the corners and the center, and returns a
 * "minLat,minLng,maxLat,maxLng" string.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using WelraDex.DataStructures;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace WelraDex
{

    public class ImportData
    {
        public ImportType type;                     
        public Sources source;

        public Autodesk.Revit.DB.Document document;
        public Autodesk.Revit.UI.UIApplication uiApp;
        public SiteLocation site;
        public string siteBbox;
        public LocationConverter siteConverter;
        public double centerLat;
        public double centerLng;
        public XYZ maxBounds;
        public XYZ minBounds;

        /// <summary>
        /// Created empty in the constructor so that NumWays and NumRelations work before any data
        /// is loaded.
        /// </summary>
        public Dictionary<long, Node> nodes;
        public Dictionary<long, Way> ways;
        public Dictionary<long, Relation> relations;

        /// <summary>
        /// Raised right after the pick and before the host prompt, so handlers see topo as picked,
        /// which may still be a sub-element.
        /// </summary>
        public event EventHandler OnElementSelected;
        /// <summary>
        /// TopoBbox fills these as the footprint rectangle at Z = 0, in the order min/min, min/max,
        /// max/max, max/min.
        /// </summary>
        public XYZ[] bounds = new XYZ[4];

        public List<ElementId> groupedIds = new List<ElementId>();
        public TopoElement topo = null;
        public bool isMergeToSurface = false;

        /// <summary>
        /// Counts only entries whose imported flag is still false.
        /// </summary>
        public int NumWays { get { return ways.Count(entry => entry.Value.imported == false); } }
        public int NumRelations { get { return relations.Count(entry => entry.Value.imported == false); } }

        public ImportData()
        {
            nodes = new Dictionary<long, Node>();
            ways = new Dictionary<long, Way>();
            relations = new Dictionary<long, Relation>();
        }

        /// <summary>
        /// Replaces document, site and siteConverter on each call, so all three follow whichever
        /// document is active at that moment.
        /// </summary>
        public void SetDocumentToActive()
        {
            document = uiApp.ActiveUIDocument.Document;
            site = document.SiteLocation;
            siteConverter = new LocationConverter(site);
        }

       
        public string SiteBbox()
        {
            return TopoBbox();
        }

      
        /// <summary>
        /// Lets the user pick a toposurface and calculates the bbox from it using the site location.
        /// </summary>
        private string TopoBbox()
        {
            Selection sel = uiApp.ActiveUIDocument.Selection;
            ISelectionFilter selFilter = new TopoSelectionFilter();
            // The filter limits what can be picked; if the user cancels, Revit throws and the
            // exception leaves this method with no bounds set.
            Reference r = sel.PickObject(ObjectType.Element, selFilter, "Select a Toposurface");


            TopoElement t = TopoElement.Get(document, r.ElementId);
            topo = t; 
            OnElementSelected?.Invoke(this, new EventArgs());
            // Answering Yes swaps topo for its parent element; No keeps the sub-element, and its
            // box is used from here on.
            if (t.IsSubElement())
            {
                string strMsg = $"You have selected a {topo.SubElementDisplayText()}. Would you prefer to import on the host {topo.TopoDisplayText()}?\n\nClick 'Yes' to use the {topo.TopoDisplayText()}. Otherwise 'No' to continue with the {topo.SubElementDisplayText()}.";
                var result = PMMessages.ShowWarning(strMsg, System.Windows.MessageBoxButton.YesNo);
                if (result == System.Windows.MessageBoxResult.Yes)
                    topo = topo.GetParentElement();
            }

            BoundingBoxXYZ bbox = topo.GetBoundingBox();
            minBounds = bbox.Min;
            maxBounds = bbox.Max;

            // Z is dropped so the corners describe a flat rectangle in plan.
            bounds[0] = new XYZ(minBounds.X, minBounds.Y, 0);
            bounds[1] = new XYZ(minBounds.X, maxBounds.Y, 0);
            bounds[2] = new XYZ(maxBounds.X, maxBounds.Y, 0);
            bounds[3] = new XYZ(maxBounds.X, minBounds.Y, 0);

            // Builds a fresh converter from site, separate from siteConverter.
            LocationConverter converter = new LocationConverter(site);

            double[] latLng = converter.LatLngFromPoint(minBounds);
            double bottomLeftLat = latLng[0];
            double bottomLeftLng = latLng[1];

            latLng = converter.LatLngFromPoint(maxBounds);
            double topRightLat = latLng[0];
            double topRightLng = latLng[1];

            // The midpoint of the two corners, for example latitudes 10 and 12 give centerLat 11.
            centerLat = (bottomLeftLat + topRightLat) / 2;
            centerLng = (bottomLeftLng + topRightLng) / 2;

            // The invariant culture keeps "." as the decimal mark, so the commas only separate
            // values.
            string leftBottom = bottomLeftLat.ToString(CultureInfo.InvariantCulture) + "," + bottomLeftLng.ToString(CultureInfo.InvariantCulture);
            string rightTop = topRightLat.ToString(CultureInfo.InvariantCulture) + "," + topRightLng.ToString(CultureInfo.InvariantCulture);

            // For example, corners (10, 20) and (12, 22) give "10,20,12,22".
            siteBbox = leftBottom + "," + rightTop;
            return siteBbox;
        }

      }

}
