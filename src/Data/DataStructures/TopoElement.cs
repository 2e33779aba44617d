/*
 * Abstract wrapper that gives callers one API over a Revit TopographySurface or Toposolid. The
 * static Get factories pick the concrete wrapper by the element's exact runtime type, so any other
 * type, including a subclass of either, throws InvalidOperationException. Subclasses supply
 * display text, subregion navigation, bounds, ray intersection, terrain import, subelement
 * creation and material changes, and NotEqualXY is a shared helper that matches points in plan.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using WelraDex;

namespace WelraDex.DataStructures
{
    public abstract class TopoElement
    {
        public static TopoElement Get(Document document, ElementId elementId)
        {
            var topo = document.GetElement(elementId);

            return Get(topo);
        }

        public static TopoElement Get(Element topo)
        {
            var type = topo.GetType();

            if (type == typeof(TopographySurface))
                return new PMTopoSurface(topo as TopographySurface);
            else if (type == typeof(Toposolid))
                return new PMTopoSolid(topo as Toposolid);
            else
                throw new InvalidOperationException("Element topo is not a valid TopographySurface or Toposolid");
        }

        public Element Element { get; }

        public ElementId Id { get { return Element.Id; } }

        protected TopoElement(Element topoElement) 
        {
            Element = topoElement;
        }


        public abstract string TopoDisplayText();
        public abstract string SubElementDisplayText();

        public abstract bool IsSubElement();
        public abstract bool HasSubElements();

        public abstract TopoElement GetParentElement();

        public abstract BoundingBoxXYZ GetBoundingBox();
        public abstract ReferenceIntersector GetIntersector();

        public abstract void ValidateTopoForTerrainImport();
        public abstract void CreateTerrain(IList<XYZ> points);

        public abstract TopoElement CreateSubElement(IList<CurveLoop> bounds);

        public abstract void SetSubElementMaterial(Material material);
        public abstract void RemoveMaterial();


        /// <summary>
        /// Returns false once any point in otherPts has exactly the same X and Y as point,
        /// otherwise true, including for an empty list; Z is ignored and exact double equality is
        /// used, so values that differ only by rounding count as distinct.
        /// </summary>
        protected bool NotEqualXY(XYZ point, IList<XYZ> otherPts)
        {
            foreach (var otherPt in otherPts)
            {
                if (point.X == otherPt.X && point.Y == otherPt.Y)
                    return false;
            }

            return true;
        }

    }
}
