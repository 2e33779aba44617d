/*
 * Places one instance of a family supplied by a subclass at each node that is not yet imported.
 * DrawNodes filters the given nodes, or every node in the import data, by their imported flag. It
 * opens a progress bar sized to that count, then calls DrawNode and advances the bar once per
 * node. DrawNode stores the node in currentNode so the ExtraInitialize and ExtraInstanceSettings
 * hooks can read it, resolves a model point, and hands it to PlaceInstance. PlaceInstance asks
 * ImportFamily for the family and places its first type at that point.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Linq;

namespace WelraDex
{
    public class GenerateNodeGeometry : GenerateGeometryBase
    {
        #region Protected Fields

        /// <summary>
        /// The current node being drawn
        /// </summary>
        protected Node currentNode;

        /// <summary>
        /// List of nodes to be drawn
        /// </summary>
        protected Dictionary<long, Node> nodes;

        #endregion Protected Fields

        #region Protected Methods

        protected virtual void ShowProgressBar(int? count = null)
        {
            // Without an explicit count, the bar's total is every node in the dictionary, imported
            // or not.
            ProgressHelper.ShowProgress("Drawing Nodes", "{0} of {1} nodes generated.", count ?? nodes.Count, ProgressBar.Preference.Main);
        }

        protected virtual void IncrementProgress()
        {
            ProgressHelper.Increment(ProgressBar.Preference.Main);
        }

        #endregion Protected Methods

        #region Public Constructors

        public GenerateNodeGeometry(ImportData importData) : base(importData)
        {
            // Holds the same dictionary instance as importData.nodes, so both see the same node
            // entries.
            nodes = importData.nodes;
        }

        #endregion Public Constructors

        #region Public Methods

        public virtual void DrawNodes(IList<Node> nodesToDraw = null)
        {
            // The filter is lazy: Count runs it once and the foreach runs it again, testing each
            // node's imported flag just before that node is drawn.
            var nodesToProcess = (nodesToDraw ?? nodes.Values.ToList()).Where(n => !n.imported);
            int numNodesToDraw = nodesToProcess.Count();

            // With nothing left to draw, no progress bar is shown at all.
            if (numNodesToDraw > 0)
            {
                ShowProgressBar(numNodesToDraw);

                foreach (Node node in nodesToProcess)
                {
                    DrawNode(node);
                    IncrementProgress();
                }
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Draws the node
        /// </summary>
        /// <param name="nodeRef"></param>
        protected virtual void DrawNode(Node nodeRef)
        {
            // Stored in the field so the overridable hooks called below act on this node without
            // taking a parameter.
            currentNode = nodeRef;

            // Imported nodes skip placement, but they still reach Created at the end.
            if (!currentNode.imported)
            {
                ExtraInitialize();

                // A stored point wins; otherwise latitude and longitude go through the site
                // converter.
                XYZ pt = currentNode.hasPoint ? currentNode.point :
                    siteConverter.PointFromLatLng(currentNode.lat, currentNode.lon);

                // When merging to the surface, the point is replaced by its hit on the topography,
                // which can be null.
                if (importData.isMergeToSurface)
                    pt = FindPointOnTopo(pt);

                // With no surface hit nothing is placed, and the return comes before Created, so
                // the node stays unmarked.
                if (pt == null)
                    return;

            	PlaceInstance(pt);
            }
            
            currentNode.Created();
        }

        /// <summary>
        /// Places an instance of the imported family
        /// </summary>
        /// <param name="point"></param>
        protected virtual void PlaceInstance(XYZ point)
        {
            FamilyInstance currentInstance = null;
            Document familyDocument = FM.GetFamilyDocument(true);
            // The base ImportFamily returns null, so unless a subclass overrides it this method
            // logs and places nothing.
            Autodesk.Revit.DB.Family importedFamily = ImportFamily();

            if (importedFamily == null)
            {
                Logger.Log($"{importData.type.ToString()}: family instance was NULL so nothing was imported.", Logger.Type.DEBUG);
                return;
            }

            // Passed with the symbol to the point-based NewFamilyInstance overload.
            var structureType = Autodesk.Revit.DB.Structure.StructuralType.UnknownFraming;

            // FirstFamilySymbol also activates the type, which Revit requires before an instance
            // of that type can be placed.
            FamilySymbol famSymbol = FirstFamilySymbol(importedFamily);
            currentInstance = familyDocument.FamilyCreate.NewFamilyInstance(point, famSymbol, structureType);
            ExtraInstanceSettings(currentInstance);
        }

        /// <summary>
        /// Load the family from model file
        /// </summary>
        protected virtual Autodesk.Revit.DB.Family ImportFamily()
        {
            return null;
        }

        /// <summary>
        /// Extra initialization before node instance is placed.
        /// </summary>
        protected virtual void ExtraInitialize()
        {
        }

        /// <summary>
        /// Override family instance settings after geometry is placed.
        /// </summary>
        /// <param name="instance"></param>
        protected virtual void ExtraInstanceSettings(FamilyInstance instance)
        {
        }

        /// <summary>
        /// Loads the family from the model file
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="familyName"></param>
        /// <param name="filePath"></param>
        protected Autodesk.Revit.DB.Family LoadFamily(Document doc, string familyName, string filePath)
        {
            // Looks for an already loaded family with exactly this name (case-sensitive), so a
            // repeated call reuses it instead of loading the file again.
            var col = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Family));

            Autodesk.Revit.DB.Family family =
                col.FirstOrDefault(e => e.Name.Equals(familyName)) as Autodesk.Revit.DB.Family;

            if (family == null)
            {
                // Only a freshly loaded family is renamed to familyName, which lets the lookup
                // above find it on the next call; a failed load throws.
                if (doc.LoadFamily(filePath, out family))
                    family.Name = familyName;
                else
                    throw new WelraDexException("Invalid family file provided.");
            }

            return family;
        }

        /// <summary>
        ///     return the first available FamilySymbol from the family document
        /// </summary>
        protected FamilySymbol FirstFamilySymbol(Autodesk.Revit.DB.Family family)
        {
            FamilySymbol currentFamSymbol = null;

            // Only the first type id is read; the loop breaks straight after it.
            foreach (var elementId in family.GetFamilySymbolIds())
            {
                currentFamSymbol = FM.GetFamilyDocument(false).GetElement(elementId) as FamilySymbol;

                break;
            }

            // With no type ids the variable is still null here, so the family must carry at least
            // one type.
            currentFamSymbol.Activate();
            return currentFamSymbol;
        }

        #endregion Protected Methods
    }
}
