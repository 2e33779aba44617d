using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace WelraDex
{
    /// <summary>
    /// Base of the per-type massing generators; subclasses supply the geometry through
    /// DrawImportGeo.
    /// </summary>
    internal class GenerateMassings
    {
        public ImportData importData;

        /// <summary>
        /// Passed to FM.Initialize; subclasses may override it.
        /// </summary>
        protected virtual int MaxObjects => 100;

        /// <summary>
        /// Factory method to generate the correct type of massing
        /// </summary>
        /// <param name="importData"></param>
        /// <returns></returns>
        public static GenerateMassings Create(ImportData importData)
        {
            GenerateMassings returnValue = null;
            switch (importData.type)
            {
                case ImportType.Buildings:
                    returnValue = new GenerateBuildingMassings(importData);
                    break;
                case ImportType.Roads:
                    returnValue = new GenerateRoadMassings(importData);
                    break;
                case ImportType.Paths:
                    returnValue = new GeneratePathMassings(importData);
                    break;
                case ImportType.Rails:
                    returnValue = new GenerateRailMassings(importData);
                    break;
                case ImportType.Trees:
                    returnValue = new GenerateTreeMassings(importData);
                    break;
                case ImportType.Water:
                    returnValue = new GenerateWaterMassings(importData);
                    break;
                // Any other type gets this base class, whose DrawImportGeo draws nothing.
                default:
                    returnValue = new GenerateMassings(importData);
                    break;
            }

            return returnValue;
        }

        public GenerateMassings(ImportData importData)
        {
            this.importData = importData;
        }

        public void AsyncGeneration()
        {
            // Returns before any transaction group is started, so the document is left untouched.
            if (importData.ways.Count == 0 && importData.relations.Count == 0 && importData.nodes.Count == 0)
            {
                PMMessages.ShowWarning("No data found for the selected area. Nothing was generated.", System.Windows.MessageBoxButton.OK);
                return;
            }

            try
            {
                // Start a new transaction group. This will undo all operations in this group when Rollback() is called
                // and apply whatever is left in the group when Assimilate() is called.
                using (TransactionGroup trGroup = new TransactionGroup(importData.document, "Import " + Enum.GetName(typeof(WelraDex.ImportType), importData.type)))
                {
                    trGroup.Start();

                    Document memFamily;

                    // Create a new family document from a family template file
                    memFamily = importData.uiApp.Application.NewFamilyDocument(Constants.FAMILY_TEMPLATE_FILE);
                    // Closed without saving; the family that is placed comes from the second
                    // document created below.
                    memFamily.Close(false);

                    // new transaction to create fm items
                    using (Transaction t = new Transaction(importData.document, "Create New Family Document"))
                    {
                        t.Start();

                        BeginImport(importData);

                        // Throwing inside the using leaves the transaction uncommitted and the
                        // group unassimilated, so both roll back when disposed.
                        if (!FM.CanCombineDocuments()) // If there are no elemsnts to combine, do nothing
                            throw new NothingGeneratedException();

                        ProgressHelper.ShowProgress("Adding objects to model...", "", null, ProgressBar.Preference.Main);
                        this.importData.document.Regenerate();
                        // Only group when ids were collected.
                        if (this.importData.groupedIds.Count != 0)
                            this.importData.document.Create.NewGroup(this.importData.groupedIds);

                        t.Commit();
                    }

                    // Combine all relevant elements of importData.document and all relevant geometry of FM's family document into one FamilyDocument.
                    Document newFamilyDocument = importData.uiApp.Application.NewFamilyDocument(Constants.FAMILY_TEMPLATE_FILE);
                    FM.CombineFamilyDocuments(newFamilyDocument);
                    // The new family document only carries the combined geometry; once its family
                    // is loaded into the project, it is closed unsaved.
                    Family fam = newFamilyDocument.LoadFamily(importData.document);
                    newFamilyDocument.Close(false);
                    // Begin transaction to add new family instance to the document.
                    using (Transaction t = new Transaction(importData.document, "Place Family"))
                    {
                        t.Start();

                        // Create a new FamilyInstance of the loaded family file
                        fam.Name = UniqueFamilyName(importData.document, "WelraDex " + importData.type.ToString());
                        // Uses the family's first symbol; First() throws if the family has none.
                        var fs = importData.document.GetElement(fam.GetFamilySymbolIds().First()) as FamilySymbol;

                        // the family needs to be activated, otherwise, revit crashes
                        fs.Activate();

                        // and... Place?
                        importData.document.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.UnknownFraming);

                        // Commit the transaction
                        t.Commit();
                    }

                    // Merges both transactions into one undo step in the project.
                    trGroup.Assimilate();
                }
            }
            catch (NothingGeneratedException)
            {
                // FM is aborted before the warning is shown; the group is disposed without
                // Assimilate, so its changes roll back.
                FM.Abort();
                PMMessages.ShowWarning("Nothing could be drawn with the provided data. Nothing was generated.", System.Windows.MessageBoxButton.OK);
            }
            catch(Exception ex)
            {
                FM.Abort();
                throw ex;
            }
            finally
            {
                // Only paths that entered the try reach here; the empty-data return above never
                // showed a progress bar.
                ProgressHelper.Close();
            }
        }

        /// <summary>
        /// Recurses with increasing suffixes until no family has that name: with "WelraDex
        /// Buildings" taken, "WelraDex Buildings1" is tried next. Every attempt scans all families
        /// again.
        /// </summary>
        protected string UniqueFamilyName(Document doc, string strFamilyName, int number = 0)
        {
            var strTry = number != 0 ? strFamilyName+number.ToString() : strFamilyName;
            var families = new FilteredElementCollector(doc).OfClass(typeof(Family));
            int count = families.Count(e => e.Name.Equals(strTry));
            return count == 0 ? strTry : UniqueFamilyName(doc, strFamilyName, number + 1);
        }

        /// <summary>
        /// Performs the bulk of the importing / building of family instance with dao mesh
        /// 
        /// <i>Note: The object is grouped into sets with each of its geometric parts listed as the 3d objects
        /// and the FamilyInstance is a collecting wrapper that holds the set of 3d objects in the load family model.</i>
        /// </summary>
        /// <param name="importData">ImportData</param>
        protected void BeginImport(ImportData importData)
        {
            //
            // Draw Import Document
            //
            FM.Initialize(importData.uiApp.Application, MaxObjects);
            // Any exception, including a NothingGeneratedException, leaves here wrapped in a plain
            // Exception, so AsyncGeneration handles it in its general catch.
            try
            {
                DrawImportGeo(importData);

                FM.Commit();
            }
            catch (Exception e)
            {
                throw new Exception("Failed to Import.", e);
            }
        }

        /// <summary>
        /// Empty in the base class; subclasses draw their import type here.
        /// </summary>
        protected virtual void DrawImportGeo(ImportData importData)
        {

        }
    }
}
