/*
 * Holds a point either as lat and lon read from an element dictionary, with point left null, or as
 * a ready XYZ, which also sets hasPoint.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    public class Node : DataObject
    {
        public double lat;
        public double lon;
        public XYZ point;
        public bool hasPoint = false;

        public Node(Dictionary<string, object> element) : base(element)
        {
            this.lat = System.Convert.ToDouble(element["lat"]);
            this.lon = System.Convert.ToDouble(element["lon"]);
            this.point = null;
        }

        public Node(XYZ pnt, DataObject data) : base(data)
        {
            this.point = pnt;
            this.hasPoint = true;
        }

    }
}
