// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// documents that hold the elements created in them, transactions that drop what they created when
// rolled back, and the collector that walks a document's elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>The id of an element in its document, compared by value.</summary>
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long id)
        {
            Value = id;
        }

        public static ElementId InvalidElementId => new ElementId(-1);

        public long Value { get; }

        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    /// <summary>A project or family document and the elements created in it.</summary>
    public class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private readonly List<Element> ordered = new List<Element>();
        private long nextId = 1;
        private readonly Units units;

        // what was created (true) or deleted (false) while a transaction or group was open, for rolling back
        internal readonly List<KeyValuePair<bool, Element>> UndoLog = new List<KeyValuePair<bool, Element>>();
        internal Transaction OpenTransaction;
        internal int OpenGroups;

        internal Document(ApplicationServices.Application application, bool isFamilyDocument, string title, UnitSystem unitSystem)
        {
            Application = application;
            IsFamilyDocument = isFamilyDocument;
            Title = title;
            units = new Units(unitSystem);
            Create = new Creation.Document(this);
            if (isFamilyDocument)
            {
                FamilyCreate = new Creation.FamilyItemFactory(this);
                FamilyManager = new FamilyManager(this);
            }
        }

        public ApplicationServices.Application Application { get; }
        public bool IsFamilyDocument { get; }
        public string Title { get; }
        public Creation.Document Create { get; }

        /// <summary>The creation methods of family documents (null in a project document).</summary>
        public Creation.FamilyItemFactory FamilyCreate { get; }

        /// <summary>The types and parameters of a family document (null in a project document).</summary>
        public FamilyManager FamilyManager { get; }

        public SiteLocation SiteLocation { get; internal set; }

        /// <summary>The view shown. Stand-in only: settable, so that RevitAPIUI's UIDocument.ActiveView can change it.</summary>
        public View ActiveView { get; set; }

        /// <summary>Where a family document's template was (the template is not read).</summary>
        internal string FamilyTemplatePath { get; set; }

        public Element GetElement(ElementId id)
        {
            return id != null && elements.TryGetValue(id, out Element element) ? element : null;
        }

        public Units GetUnits() => units;

        /// <summary>Deletes the element and the elements hosted by it (sub-regions, sub-divisions).</summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            Element element = GetElement(elementId);
            if (element == null)
                throw new Exceptions.ArgumentException("The element " + elementId + " is not in the document.");
            var deleted = new List<ElementId>();
            foreach (Element dependent in ordered.Where(e => element.Id.Equals(e.HostElementId)).ToList())
                deleted.AddRange(Delete(dependent.Id));
            RemoveElement(element, true);
            deleted.Add(elementId);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            var deleted = new List<ElementId>();
            foreach (ElementId id in elementIds.ToList())
                if (!deleted.Contains(id))
                    deleted.AddRange(Delete(id));
            return deleted;
        }

        /// <summary>Nothing to recompute in the stand-in.</summary>
        public void Regenerate()
        {
        }

        /// <summary>Combines the forms into a GeomCombination (AllMembers); the forms stay in the document.</summary>
        public GeomCombination CombineElements(CombinableElementArray members)
        {
            return AddElement(new GeomCombination(members));
        }

        /// <summary>
        /// Loads this family document into the target: a Family (named after this document) with one
        /// FamilySymbol. Its instances get the family's instance parameters; Document.EditFamily gives
        /// this document back.
        /// </summary>
        public Family LoadFamily(Document targetDocument)
        {
            if (!IsFamilyDocument)
                throw new Exceptions.InvalidOperationException("This document is not a family document.");
            var family = new Family(Title, this);
            foreach (FamilyParameter parameter in FamilyManager.GetParameters().Where(p => p.IsInstance))
                family.InstanceParameters.Add(new KeyValuePair<FamilyParameter, object>(parameter, FamilyManager.CurrentType?.GetValue(parameter)));
            return targetDocument.AddFamily(family, FamilyManager.CurrentType?.Name ?? Title);
        }

        /// <summary>
        /// Simplified: the family file cannot be read here. False when it does not exist; otherwise a
        /// Family named after the file, with one FamilySymbol and one instance parameter "Height" (a
        /// length, as on the planting families WelraDex places).
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (!File.Exists(filename))
                return false;
            string name = Path.GetFileNameWithoutExtension(filename);
            family = new Family(name, null);
            family.InstanceParameters.Add(new KeyValuePair<FamilyParameter, object>(new FamilyParameter("Height", SpecTypeId.Length, true), 0.0));
            AddFamily(family, name);
            return true;
        }

        /// <summary>The family document the family was loaded from (for reading what it holds).</summary>
        public Document EditFamily(Family loadedFamily)
        {
            if (loadedFamily.SourceDocument == null)
                throw new Exceptions.InvalidOperationException("The stand-in cannot open a family loaded from a file.");
            return loadedFamily.SourceDocument;
        }

        public bool Close(bool saveModified)
        {
            Application.RemoveDocument(this);
            return true;
        }

        private Family AddFamily(Family family, string symbolName)
        {
            AddElement(family);
            family.SymbolIds.Add(AddElement(new FamilySymbol(family, symbolName)).Id);
            return family;
        }

        internal IEnumerable<Element> Elements => ordered;

        internal T AddElement<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(nextId++);
            elements[element.Id] = element;
            ordered.Add(element);
            if (OpenTransaction != null || OpenGroups > 0)
                UndoLog.Add(new KeyValuePair<bool, Element>(true, element));
            return element;
        }

        private void RemoveElement(Element element, bool log)
        {
            elements.Remove(element.Id);
            ordered.Remove(element);
            if (log && (OpenTransaction != null || OpenGroups > 0))
                UndoLog.Add(new KeyValuePair<bool, Element>(false, element));
        }

        internal void RollBackTo(int mark)
        {
            for (int i = UndoLog.Count - 1; i >= mark; i--)
            {
                Element element = UndoLog[i].Value;
                if (UndoLog[i].Key)
                {
                    RemoveElement(element, false);
                }
                else
                {
                    elements[element.Id] = element;
                    ordered.Add(element);
                }
            }

            UndoLog.RemoveRange(mark, UndoLog.Count - mark);
            ordered.Sort((a, b) => a.Id.Value.CompareTo(b.Id.Value));
        }

        internal void EndScope()
        {
            if (OpenTransaction == null && OpenGroups == 0)
                UndoLog.Clear();
        }
    }

    /// <summary>The status of a transaction or group.</summary>
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3,
        Pending = 4,
        Error = 5,
        Proceed = 6
    }

    /// <summary>A change of a document. One at a time per document; rolling back drops the elements it created and puts back those it deleted.</summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();
        private int mark;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized)
                throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            if (document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet, or the document is in a state in which it cannot start a new transaction.");
            document.OpenTransaction = this;
            mark = document.UndoLog.Count;
            return status = TransactionStatus.Started;
        }

        /// <summary>Nothing in the stand-in posts failures, so the failures preprocessor is not called.</summary>
        public TransactionStatus Commit()
        {
            End();
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            End();
            document.RollBackTo(mark);
            return status = TransactionStatus.RolledBack;
        }

        private void End()
        {
            if (status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction has not been started or has already ended.");
            document.OpenTransaction = null;
        }

        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => status;
        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;

        /// <summary>A started transaction that has not ended rolls back.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
            document.EndScope();
        }
    }

    /// <summary>A group of transactions, undone together unless assimilated or committed.</summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private int mark;

        public TransactionGroup(Document document, string name)
        {
            this.document = document;
        }

        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized)
                throw new Exceptions.InvalidOperationException("The transaction group has already been started.");
            document.OpenGroups++;
            mark = document.UndoLog.Count;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);
        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            End(TransactionStatus.RolledBack);
            document.RollBackTo(mark);
            return status;
        }

        private TransactionStatus End(TransactionStatus result)
        {
            if (status != TransactionStatus.Started)
                throw new Exceptions.InvalidOperationException("The transaction group has not been started or has already ended.");
            if (document.OpenTransaction != null)
                throw new Exceptions.InvalidOperationException("A transaction of the group is still open.");
            document.OpenGroups--;
            return status = result;
        }

        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => status;

        /// <summary>A started group that has not ended rolls back what its transactions made.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                if (document.OpenTransaction != null)
                    document.OpenTransaction.Dispose();
                RollBack();
            }

            document.EndScope();
        }
    }

    /// <summary>A filter of elements.</summary>
    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    /// <summary>Passes the elements of a class (or of a class derived from it).</summary>
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type;
        }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    /// <summary>Walks the elements of a document (in order of creation) that pass its filters.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            this.document = document;
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter.Passes);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            filters.Add(e => !(e is ElementType));
            return this;
        }

        public Element FirstElement() => this.FirstOrDefault();

        public IEnumerator<Element> GetEnumerator()
        {
            return document.Elements.Where(e => filters.All(f => f(e))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A set of elements (what Revit hands a command as the selection).</summary>
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> items = new List<Element>();

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A set of documents.</summary>
    public class DocumentSet : IEnumerable
    {
        private readonly List<Document> items;

        internal DocumentSet(IEnumerable<Document> documents)
        {
            items = documents.ToList();
        }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
