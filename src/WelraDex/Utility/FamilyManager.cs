/*
 * Spreads generated objects across new Revit family documents and later loads them all into a
 * project document as family instances. FM is a static front over one FamilyManagerInternal
 * created by Initialize. GetFamilyDocument lazily opens a family document with an open transaction
 * and counts created objects, and it starts a fresh document once the count passes the limit
 * unless grouping is active. Commit ends the current document's transaction, and Abort rolls back
 * and closes every family document. CombineFamilyDocuments loads each document, places one
 * instance of each family at the origin and raises pre- and post-combine events. Abort and
 * CombineFamilyDocuments discard the internal instance, so Initialize must be called again before
 * reuse.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    /// <summary>
    /// Carries the family document just created, and is raised while that document's transaction is
    /// open.
    /// </summary>
    public class FamilyCreateEventArgs : EventArgs
    {
        public Document Document { get; private set; }
        public FamilyCreateEventArgs(Document doc)
        {
            Document = doc;
        }
    }

    /// <summary>
    /// Carries the project document being combined into; FamilyElementIds is empty for the
    /// pre-combine event and holds the new instance ids for the post-combine event.
    /// </summary>
    public class FamilyCombineEventArgs : EventArgs
    {
        public Document Document { get; private set; }

        public ICollection<ElementId> FamilyElementIds { get; private set; } = new List<ElementId>();

        public FamilyCombineEventArgs(Document document)
        {
            Document = document;
        }

        public FamilyCombineEventArgs(Document document, ICollection<ElementId> elementIds) : this(document)
        {
            this.FamilyElementIds = elementIds;
        }
    }

    public static class FM
    {
        /// <summary>
        /// The single shared instance, null until Initialize and null again after Abort or
        /// CombineFamilyDocuments.
        /// </summary>
        private static FamilyManagerInternal FMInternal { get; set; }
        
        /// <summary>
        /// The event accessors forward to the internal instance, so Initialize must run first, and
        /// subscriptions are lost when that instance is discarded.
        /// </summary>
        public static event EventHandler<FamilyCreateEventArgs> OnFamilyCreate
        {
            add
            {
                FMInternal.OnFamilyCreate += value;
            }
            remove
            {
                FMInternal.OnFamilyCreate -= value;
            }
        }
        
        public static event EventHandler<FamilyCombineEventArgs> OnPreFamilyCombine
        {
            add
            {
                FMInternal.OnPreFamilyCombine += value;
            }
            remove
            {
                FMInternal.OnPreFamilyCombine -= value;
            }
        }
        
        public static event EventHandler<FamilyCombineEventArgs> OnPostFamilyCombine
        {
            add
            {
                FMInternal.OnPostFamilyCombine += value;
            }
            remove
            {
                FMInternal.OnPostFamilyCombine -= value;
            }
        }

        public static void Initialize(Application application, int maxObjects = 100) 
        {
            // Throws while an instance exists; Abort or CombineFamilyDocuments clear it so
            // initialization can happen again.
            if (FMInternal != null) throw new InvalidOperationException("FamilyManager already initialized.");
            FMInternal = new FamilyManagerInternal(application, maxObjects);
        }
        
        /// <summary>
        /// Pass creatingObj true when the caller will place a new object in the returned document,
        /// so that the object counts toward the limit.
        /// </summary>
        public static Document GetFamilyDocument(bool creatingObj = false)
        {
            if (FMInternal == null) throw new InvalidOperationException("FamilyManager has not been initialized.");
            return FMInternal.GetFamilyDocument(creatingObj);
        }

        /// <summary>
        /// While grouping, the object count never starts a new document, so objects placed between
        /// StartGrouping and EndGrouping stay together unless Commit is called.
        /// </summary>
        public static void StartGrouping(int estimatedObjects)
        {            
            FMInternal.StartGrouping(estimatedObjects);
        }

        public static void EndGrouping()
        {            
            FMInternal.EndGrouping();
        }

        /// <summary>
        /// Does nothing before Initialize; unlike Abort, it keeps the instance, so the documents
        /// can still be combined.
        /// </summary>
        public static void Commit()
        {
            if (FMInternal != null)
            {
                FMInternal.Commit();
            }
        }

        public static void Abort() 
        {
            if (FMInternal != null)
            {
                FMInternal.Abort();
                // Abort closes the documents but leaves them in the internal list, so the instance
                // is dropped rather than reused.
                Clear();
            }
        }
        
        public static bool CanCombineDocuments()
        {
            if (FMInternal == null) return false;
            return FMInternal.CanCombineDocuments();
        }
        
        public static void CombineFamilyDocuments(Document document)
        {
            if (FMInternal == null) throw new InvalidOperationException("FamilyManager has not been initialized.");            
            FMInternal.CombineFamilyDocuments(document);
            Clear();
        }

        #region helpers

        /// <summary>
        /// Drops the internal instance so the next Initialize starts with an empty document list.
        /// </summary>
        private static void Clear()
        {
            if (FMInternal != null)
            {
                FMInternal.OnFamilyCreate -= null;
                FMInternal.OnPreFamilyCombine -= null;
                FMInternal.OnPostFamilyCombine -= null;
                FMInternal = null;
            }
        }

        private class FamilyManagerInternal
        {
            /// <summary>
            /// Every family document opened so far, in creation order; each one is loaded during
            /// combining.
            /// </summary>
            private IList<Document> FamilyDocuments = new List<Document>();

            private Application Application { get; set; }
            
            private Document currentFamilyDocument;
            
            /// <summary>
            /// The transaction on the current family document, started by AddFamilyDocument and
            /// ended by Commit or Abort.
            /// </summary>
            private Transaction activeTransaction;
            
            /// <summary>
            /// The number of objects placed in the current document; it is reset to zero when that
            /// document's transaction ends.
            /// </summary>
            private int numObjects = 0;
            
            private int MaxObjects { get; set; }

            private bool isGrouping = false;

            public event EventHandler<FamilyCreateEventArgs> OnFamilyCreate;

            public event EventHandler<FamilyCombineEventArgs> OnPreFamilyCombine;

            public event EventHandler<FamilyCombineEventArgs> OnPostFamilyCombine;

            public FamilyManagerInternal(Application application, int maxObjects)
            {
                Application = application;
                MaxObjects = maxObjects;
            }

            public bool CanCombineDocuments()
            {
                return FamilyDocuments.Count > 0;
            }

            public Document GetFamilyDocument(bool creatingObject = false)
            {
                // Opens the first document lazily, and opens another after Commit has cleared the
                // reference.
                if (currentFamilyDocument == null) currentFamilyDocument = AddFamilyDocument();

                if (isGrouping)
                {
                    // The count still rises while grouping, but it is never checked against the
                    // limit.
                    if (creatingObject) numObjects++;
                }
                else
                {
                    // the first test is to see if we have reached the max object count
                    // otherwise continue increasing the counter
                    if (creatingObject && numObjects++ > MaxObjects)
                    {
                        // The comparison uses the count before incrementing. With MaxObjects 100,
                        // requests 1 to 101 raise the count to 101 in one document; the 102nd
                        // request finds 101 > 100, commits that document and opens a new one,
                        // where it counts as 1.
                        Commit();
                        currentFamilyDocument = AddFamilyDocument();
                        numObjects++;
                    }
                }

                return currentFamilyDocument;
            }

            public void StartGrouping(int estimatedObjs)
            {
                // Grouping cannot nest, so a second call throws.
                if (isGrouping) throw new ArgumentException("Family Manager grouping already started.");

                isGrouping = true;

                //commit current doc if we are close to the max OR past half of it and would exceed the max + 50%
                if (numObjects > (MaxObjects * 0.9) || (numObjects > (MaxObjects * 0.5) &&
                   (numObjects + estimatedObjs) > (MaxObjects * 1.5)))
                {
                    // With MaxObjects 100, a count of 91 always rolls over, a count of 60 rolls
                    // over only when the estimate exceeds 90 (60 + 91 > 150), and a count of 40
                    // never does. The new document opens before the group places anything.
                    Commit();
                    currentFamilyDocument = AddFamilyDocument();
                }
            }
            
            public void EndGrouping()
            {
                if (!isGrouping) throw new ArgumentException("Family Manager grouping not started.");

                isGrouping = false;
            }

            public void Commit()
            {
                // Acts only when a transaction is open, so a repeated call just clears the current
                // reference.
                if (activeTransaction != null && activeTransaction.HasStarted())
                {
                    
                    // An empty document is rolled back, closed without saving and removed from the
                    // list, so it is not loaded during combining.
                    if (numObjects == 0)
                    {
                        FamilyDocuments.Remove(currentFamilyDocument);
                        activeTransaction.RollBack();
                        currentFamilyDocument.Close(false);
                    }
                    else
                    {
                        activeTransaction.Commit();
                    }
                    
                    activeTransaction.Dispose();
                    activeTransaction = null;

                    numObjects = 0;
                }

                // set the currentFamilyDocument to null to force the next document to be new one.
                currentFamilyDocument = null;
            }

            /// <summary>
            /// Only the current document's open transaction is rolled back; earlier committed
            /// documents are closed without saving all the same.
            /// </summary>
            public void Abort()
            {                
                // abort the transaction in progress
                if (activeTransaction != null && activeTransaction.HasStarted())
                {
                    activeTransaction.RollBack();
                    activeTransaction.Dispose();
                    activeTransaction = null;
                }

                // close the family documents: none of them is combined now
                foreach (Document famDoc in FamilyDocuments)
                    famDoc.Close(false);
            }

            public void CombineFamilyDocuments(Document document)
            {
                // Pre-combine handlers run inside their own committed transaction on the target
                // document, so they can change it before any family is loaded.
                if (OnPreFamilyCombine != null)
                {
                    using (Transaction transaction = new Transaction(document, "Pre Combine Task"))
                    {
                        transaction.Start();

                        OnPreFamilyCombine(this, new FamilyCombineEventArgs(document));                        

                        transaction.Commit();
                    }
                }

                // load all family documents into the active document
                IList<Family> loadedFamilies = new List<Family>();
                foreach (Document famDoc in FamilyDocuments)
                {
                    // No transaction is opened here on the target document, and each family
                    // document is closed right after it is loaded.
                    Family family = famDoc.LoadFamily(document);
                    // close the familyDocument                    
                    famDoc.Close(false);
                    loadedFamilies.Add(family);
                }

                // Create FamilyInstance for each loaded family document
                using (Transaction transaction = new Transaction(document, "Combine Families"))
                {
                    transaction.Start();
                    
                    // create new family instances
                    List<Autodesk.Revit.Creation.FamilyInstanceCreationData> instanceCreationData = 
                        new List<Autodesk.Revit.Creation.FamilyInstanceCreationData>();

                    // Takes the first symbol of each family, activates it and queues one instance
                    // at the origin with an unknown-framing structural type.
                    foreach (Family family in loadedFamilies)
                    {
                        // Get the FamilySymbol of the family
                        FamilySymbol familySymbol = document.GetElement(family.GetFamilySymbolIds().First()) as FamilySymbol;
                        // activate the symbol
                        familySymbol.Activate();
                        // prepare NewFamilyInstance object for creation
                        instanceCreationData.Add(new Autodesk.Revit.Creation.FamilyInstanceCreationData(XYZ.Zero, familySymbol, StructuralType.UnknownFraming));
                    }

                    // create new Family Instances from the List<FamilyInstanceCreationData> declared above.
                    ICollection<ElementId> familyElements = document.FamilyCreate.NewFamilyInstances2(instanceCreationData);
                    // Handlers receive the new instance ids while the transaction is still open,
                    // so their changes commit together with the instances.
                    OnPostFamilyCombine?.Invoke(this, new FamilyCombineEventArgs(document, familyElements));

                    transaction.Commit();
                }
            }
            
            private Document AddFamilyDocument()
            {
                // Each new family document starts from the configured template file.
                Document famDoc = Application.NewFamilyDocument(Constants.FAMILY_TEMPLATE_FILE);
                FamilyDocuments.Add(famDoc);

                // Need to recreate reference to make easier to remove.
                activeTransaction = new Transaction(famDoc, "Place Objects");
                // This transaction stays open while objects are placed, until Commit or Abort ends
                // it.
                activeTransaction.Start();                

                // Raised after the transaction starts, so handlers can edit the new document.
                OnFamilyCreate?.Invoke(this, new FamilyCreateEventArgs(famDoc));

                return famDoc;
            }
        }

        #endregion helpers
    }
}
