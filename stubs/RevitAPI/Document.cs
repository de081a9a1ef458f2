// Stand-in for Autodesk's RevitAPI.dll (not Revit): the document, its transactions and
// collectors, the application, and the journal that prints every change of state.
//
// The model file is plain XML, in Revit's internal units (feet):
//   <model activeView="10" background="255,255,255">
//     <Level id="3" name="Level 1" type="2" elevation="0"/>
//     <ViewPlan id="10" name="Level 1" level="3"/>
//     <Element id="20" name="Wall 1" category="OST_Walls" type="5" level="3" owner="10" pinned="true">
//       <box min="0,0,0" max="10,1,10"/>               (bounding box; else taken from the location)
//       <curve start="0,0.5,0" end="10,0.5,0"/>         (a LocationCurve, or <point xyz=".." rotation=".."/>)
//       <param name="Comments" bip="ALL_MODEL_INSTANCE_COMMENTS" type="String" value="x" readonly="true"/>
//     </Element>
//   </model>
// Each element's tag is its class in this stand-in (Element, Level, LevelType, ViewPlan, View3D,
// ViewFamilyType, ...); classes add their own attributes. `background` is the application's
// background colour, kept in the model so that it lasts from one run to the next.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        private Autodesk.Revit.DB.Color background = new Autodesk.Revit.DB.Color(255, 255, 255);

        public Autodesk.Revit.DB.Color BackgroundColor
        {
            get => background;
            set
            {
                Autodesk.Revit.DB.Journal.Write($"Background colour: {background} -> {value}");
                background = value;
            }
        }

        /// <summary>Stand-in only: the colour kept in the model file, restored without a journal line.</summary>
        internal void RestoreBackground(Autodesk.Revit.DB.Color color) => background = color;

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        public Autodesk.Revit.DB.Document OpenDocumentFile(string path) => Autodesk.Revit.DB.Document.Load(this, path);

        internal void OnDocumentChanged(DocumentChangedEventArgs args) => DocumentChanged?.Invoke(this, args);
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added;

        internal DocumentChangedEventArgs(Document document, ICollection<ElementId> added)
        {
            this.document = document;
            this.added = added;
        }

        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added;
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>Stand-in only: prints one line for each change of state, and keeps them for tests.</summary>
    public static class Journal
    {
        public static readonly List<string> Lines = new List<string>();

        public static void Write(string line)
        {
            Lines.Add(line);
            Console.WriteLine("[journal] " + line);
        }
    }

    /// <summary>What a transaction (or group) changed: the state before it of each element it touched.</summary>
    internal class ChangeLog
    {
        public readonly Dictionary<int, XElement> Before = new Dictionary<int, XElement>();
        public readonly List<int> Added = new List<int>();
        public readonly List<int> Touched = new List<int>();

        public void Merge(ChangeLog inner)
        {
            foreach (var kv in inner.Before)
                if (!Before.ContainsKey(kv.Key) && !Added.Contains(kv.Key)) Before[kv.Key] = kv.Value;
            Added.AddRange(inner.Added.Except(Added));
            Touched.AddRange(inner.Touched.Except(Touched));
        }
    }

    public partial class Document
    {
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal readonly Stack<ChangeLog> logs = new Stack<ChangeLog>();
        internal Transaction openTransaction;
        internal bool loading;
        private int nextId = 1;
        internal ElementId activeViewId = ElementId.InvalidElementId;

        internal Document(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            Settings = new Settings(this);
        }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public Settings Settings { get; }
        public string PathName { get; private set; } = "";
        public string Title => Path.GetFileNameWithoutExtension(PathName);
        public bool IsModified { get; private set; }
        public View ActiveView => GetElement(activeViewId) as View;

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out var e) ? e : null;
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId id)
        {
            var e = GetElement(id) ?? throw new ArgumentException($"Element {id} is not in the document.");
            e.Changing();
            elements.Remove(id.IntegerValue);
            return new List<ElementId> { id };
        }

        public void Save()
        {
            if (openTransaction != null) throw new InvalidOperationException("The document cannot be saved while a transaction is open.");
            if (string.IsNullOrEmpty(PathName)) throw new InvalidOperationException("The document has never been saved: use SaveAs.");
            SaveAs(PathName);
        }

        public void SaveAs(string path)
        {
            ToXml().Save(path);
            PathName = Path.GetFullPath(path);
            IsModified = false;
            Journal.Write($"Saved {PathName}");
        }

        #region stand-in plumbing

        internal void Changing(Element e)
        {
            if (loading || e.Document != this) return;
            if (openTransaction == null)
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
            var log = logs.Peek();
            var id = e.Id.IntegerValue;
            if (!log.Added.Contains(id) && !log.Before.ContainsKey(id)) log.Before[id] = ToXml(e);
            if (!log.Touched.Contains(id)) log.Touched.Add(id);
            IsModified = true;
        }

        /// <summary>Adds a new element (in the open transaction) and gives it an id.</summary>
        internal T Add<T>(T e) where T : Element
        {
            if (openTransaction == null && !loading)
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
            e.Document = this;
            e.Id = new ElementId(nextId++);
            elements.Add(e.Id.IntegerValue, e);
            if (!loading)
            {
                logs.Peek().Added.Add(e.Id.IntegerValue);
                logs.Peek().Touched.Add(e.Id.IntegerValue);
                IsModified = true;
            }
            return e;
        }

        /// <summary>Creates an element of a stand-in class through its protected constructor.</summary>
        internal static T New<T>() where T : Element => (T)Activator.CreateInstance(typeof(T), true);

        internal void Undo(ChangeLog log)
        {
            loading = true;
            try
            {
                foreach (var id in log.Added) elements.Remove(id);
                foreach (var kv in log.Before)
                {
                    if (!elements.TryGetValue(kv.Key, out var e))
                    {
                        e = Instantiate(kv.Value);
                        elements[kv.Key] = e;
                    }
                    e.parameters.RemoveAll(p => p.getter == null);
                    e.Read(kv.Value);
                }
            }
            finally
            {
                loading = false;
            }
        }

        internal string Describe(ChangeLog log)
        {
            var parts = new List<string>();
            foreach (var id in log.Touched)
            {
                var now = GetElement(new ElementId(id));
                if (log.Added.Contains(id))
                {
                    if (now != null) parts.Add("added " + now);
                }
                else if (now == null) parts.Add($"deleted {log.Before[id].Name.LocalName} {id} \"{(string)log.Before[id].Attribute("name")}\"");
                else
                {
                    var changed = Diff(log.Before[id], ToXml(now));
                    if (changed.Count > 0) parts.Add($"modified {now} ({string.Join(", ", changed)})");
                }
            }
            return parts.Count == 0 ? "no change" : string.Join("; ", parts);
        }

        private static List<string> Diff(XElement before, XElement after)
        {
            var names = new List<string>();
            foreach (var a in before.Attributes().Concat(after.Attributes()).Select(a => a.Name).Distinct())
                if ((string)before.Attribute(a) != (string)after.Attribute(a)) names.Add($"{a}={(string)after.Attribute(a)}");
            foreach (var n in before.Elements().Concat(after.Elements()).Select(c => c.Name).Distinct())
            {
                var b = before.Elements(n).ToList();
                var c = after.Elements(n).ToList();
                if (n == "param")
                {
                    foreach (var p in c.Where(p => !b.Any(q => XNode.DeepEquals(p, q))))
                        names.Add($"{(string)p.Attribute("name")}={(string)p.Attribute("value")}");
                }
                else if (b.Count != c.Count || b.Zip(c, (p, q) => !XNode.DeepEquals(p, q)).Any(d => d)) names.Add(n.LocalName);
            }
            return names;
        }

        internal static XElement ToXml(Element e)
        {
            var x = new XElement(e.GetType().Name);
            e.Write(x);
            return x;
        }

        private static Element Instantiate(XElement x)
        {
            var type = typeof(Element).Assembly.GetType("Autodesk.Revit.DB." + x.Name.LocalName)
                       ?? throw new InvalidDataException($"Unknown element class <{x.Name.LocalName}> in the model file.");
            return (Element)Activator.CreateInstance(type, true);
        }

        internal XDocument ToXml()
        {
            var root = new XElement("model");
            Xml.SetId(root, "activeView", activeViewId);
            root.SetAttributeValue("background", Application.BackgroundColor);
            foreach (var e in elements.Values) root.Add(ToXml(e));
            return new XDocument(root);
        }

        internal static Document Load(Autodesk.Revit.ApplicationServices.Application app, string path)
        {
            var root = XDocument.Load(path).Root;
            var doc = new Document(app) { PathName = Path.GetFullPath(path), loading = true };
            var bg = ((string)root.Attribute("background"))?.Split(',');
            if (bg != null) app.RestoreBackground(new Color(byte.Parse(bg[0]), byte.Parse(bg[1]), byte.Parse(bg[2])));
            foreach (var x in root.Elements())
            {
                var e = Instantiate(x);
                e.Document = doc;
                e.Id = Xml.Id(x, "id");
                doc.elements.Add(e.Id.IntegerValue, e);
                doc.nextId = Math.Max(doc.nextId, e.Id.IntegerValue + 1);
            }
            foreach (var x in root.Elements()) doc.elements[Xml.Id(x, "id").IntegerValue].Read(x);
            doc.activeViewId = Xml.Id(root, "activeView");
            doc.loading = false;
            Journal.Write($"Opened {doc.PathName}: {doc.elements.Count} elements");
            return doc;
        }

        #endregion
    }

    public partial class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, "Transaction") { }

        public Transaction(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public string GetName() => name;
        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start(string transactionName)
        {
            name = transactionName;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started || document.openTransaction != null)
                throw new InvalidOperationException("Starting a new transaction is not permitted: another transaction has been started and not ended.");
            document.openTransaction = this;
            document.logs.Push(new ChangeLog());
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            var log = End();
            Journal.Write($"Transaction \"{name}\" committed: {document.Describe(log)}");
            if (document.logs.Count > 0) document.logs.Peek().Merge(log);
            document.Application.OnDocumentChanged(new DocumentChangedEventArgs(document,
                log.Added.Where(i => document.GetElement(new ElementId(i)) != null).Select(i => new ElementId(i)).ToList()));
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            document.Undo(End());
            Journal.Write($"Transaction \"{name}\" rolled back");
            return status = TransactionStatus.RolledBack;
        }

        private ChangeLog End()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.openTransaction = null;
            return document.logs.Pop();
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private readonly string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public TransactionGroup(Document document) : this(document, "Transaction Group") { }

        public TransactionGroup(Document document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public TransactionStatus GetStatus() => status;

        public TransactionStatus Start()
        {
            if (document.openTransaction != null) throw new InvalidOperationException("A transaction group cannot start inside a transaction.");
            document.logs.Push(new ChangeLog());
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Assimilate() => Commit();

        public TransactionStatus Commit()
        {
            var log = End();
            if (document.logs.Count > 0) document.logs.Peek().Merge(log);
            Journal.Write($"Transaction group \"{name}\" committed");
            return status = TransactionStatus.Committed;
        }

        public TransactionStatus RollBack()
        {
            document.Undo(End());
            Journal.Write($"Transaction group \"{name}\" rolled back");
            return status = TransactionStatus.RolledBack;
        }

        private ChangeLog End()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction group has not been started.");
            if (document.openTransaction != null) throw new InvalidOperationException("A transaction inside the group is still open.");
            return document.logs.Pop();
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started) RollBack();
        }
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element e);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        internal override bool Passes(Element e) => type.IsInstanceOfType(e);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly int category;
        public ElementCategoryFilter(BuiltInCategory category) { this.category = (int)category; }
        public ElementCategoryFilter(ElementId categoryId) { category = categoryId.IntegerValue; }
        internal override bool Passes(Element e) => (int)e.category == category;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> items;

        public FilteredElementCollector(Document document)
        {
            items = document.elements.Values.ToList();
        }

        /// <summary>The elements seen in a view: the model's elements, and the view's own annotations.</summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            items = document.elements.Values
                .Where(e => !(e is ElementType) && !(e is View) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId))
                .ToList();
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector OfCategoryId(ElementId categoryId) => WherePasses(new ElementCategoryFilter(categoryId));

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            items = items.Where(filter.Passes).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            items = items.Where(e => !(e is ElementType)).ToList();
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            items = items.Where(e => e is ElementType).ToList();
            return this;
        }

        public IList<Element> ToElements() => items.ToList();
        public ICollection<ElementId> ToElementIds() => items.Select(e => e.Id).ToList();
        public Element FirstElement() => items.FirstOrDefault();
        public IEnumerator<Element> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
