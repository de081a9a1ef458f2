// Stand-in for Autodesk's RevitAPI.dll (not Revit): elements, categories, parameters and
// locations of the in-memory model. Every change goes through Document.Changing, so a change
// outside a started transaction throws as Revit does, and the transaction can journal and undo it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        private string name = "";
        internal readonly List<Parameter> parameters = new List<Parameter>();
        internal BuiltInCategory category = BuiltInCategory.INVALID;
        internal ElementId typeId = ElementId.InvalidElementId;
        internal BoundingBoxXYZ box;
        private bool pinned;

        protected Element() { }

        protected Element(Document document) { Document = document; }

        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public virtual string Name
        {
            get => name;
            set { Changing(); name = value ?? ""; }
        }

        public Category Category => Document?.Settings.Categories.get_Item(category);
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }

        public bool Pinned
        {
            get => pinned;
            set { Changing(); pinned = value; }
        }

        public ElementId GetTypeId() => typeId;

        public ElementId ChangeTypeId(ElementId id)
        {
            Changing();
            typeId = id;
            return id;
        }

        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            if (box != null) return new BoundingBoxXYZ { Min = box.Min, Max = box.Max };
            var points = Location is LocationCurve lc ? new[] { lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1) }
                : Location is LocationPoint lp ? new[] { lp.Point } : null;
            if (points == null) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)),
            };
        }

        public ParameterSet Parameters
        {
            get { var set = new ParameterSet(); set.AddRange(parameters); return set; }
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.FirstOrDefault(p => p.bip == parameterId && p.bip != BuiltInParameter.INVALID);

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);

        /// <summary>Records the coming change with the document (throws outside a transaction).</summary>
        internal void Changing() => Document?.Changing(this);

        /// <summary>Adds a parameter whose value lives in a member of the element.</summary>
        internal Parameter Bind(BuiltInParameter bip, string name, StorageType type, Func<object> get, Action<object> set)
        {
            var p = new Parameter(this, name, type, bip) { getter = get, setter = set };
            parameters.Add(p);
            return p;
        }

        internal Parameter AddParameter(BuiltInParameter bip, string name, StorageType type, object value, bool readOnly = false)
        {
            var p = new Parameter(this, name, type, bip) { value = value, IsReadOnly = readOnly };
            parameters.Add(p);
            return p;
        }

        #region model file

        internal virtual void Read(XElement x)
        {
            name = (string)x.Attribute("name") ?? "";
            var cat = (string)x.Attribute("category");
            if (cat != null) category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), cat);
            typeId = Xml.Id(x, "type");
            LevelId = Xml.Id(x, "level");
            OwnerViewId = Xml.Id(x, "owner");
            pinned = (bool?)x.Attribute("pinned") ?? false;
            var b = x.Element("box");
            box = b == null ? null : new BoundingBoxXYZ { Min = XYZ.Parse((string)b.Attribute("min")), Max = XYZ.Parse((string)b.Attribute("max")) };
            var c = x.Element("curve");
            var pt = x.Element("point");
            Location = c != null ? new LocationCurve(this, Line.CreateBound(XYZ.Parse((string)c.Attribute("start")), XYZ.Parse((string)c.Attribute("end"))))
                : pt != null ? new LocationPoint(this, XYZ.Parse((string)pt.Attribute("xyz")), (double?)pt.Attribute("rotation") ?? 0)
                : null;
            foreach (var px in x.Elements("param"))
            {
                var bipText = (string)px.Attribute("bip");
                var bip = bipText == null ? BuiltInParameter.INVALID : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), bipText);
                var pname = (string)px.Attribute("name") ?? bipText;
                var p = bip != BuiltInParameter.INVALID ? get_Parameter(bip) : parameters.FirstOrDefault(q => q.Definition.Name == pname && q.bip == bip);
                if (p == null)
                {
                    var type = (StorageType)Enum.Parse(typeof(StorageType), (string)px.Attribute("type") ?? "String");
                    p = AddParameter(bip, pname, type, null);
                }
                p.IsReadOnly = (bool?)px.Attribute("readonly") ?? p.IsReadOnly;
                p.Assign(Parameter.FromText(p.StorageType, (string)px.Attribute("value")));
            }
        }

        internal virtual void Write(XElement x)
        {
            x.SetAttributeValue("id", Id);
            x.SetAttributeValue("name", name);
            if (category != BuiltInCategory.INVALID) x.SetAttributeValue("category", category);
            Xml.SetId(x, "type", typeId);
            Xml.SetId(x, "level", LevelId);
            Xml.SetId(x, "owner", OwnerViewId);
            if (pinned) x.SetAttributeValue("pinned", true);
            if (box != null) x.Add(new XElement("box", new XAttribute("min", box.Min), new XAttribute("max", box.Max)));
            if (Location is LocationCurve lc)
                x.Add(new XElement("curve", new XAttribute("start", lc.Curve.GetEndPoint(0)), new XAttribute("end", lc.Curve.GetEndPoint(1))));
            if (Location is LocationPoint lp)
                x.Add(new XElement("point", new XAttribute("xyz", lp.Point), new XAttribute("rotation", lp.Rotation)));
            foreach (var p in parameters.Where(p => p.getter == null))
            {
                var px = new XElement("param");
                if (p.bip != BuiltInParameter.INVALID) px.SetAttributeValue("bip", p.bip);
                px.SetAttributeValue("name", p.Definition.Name);
                px.SetAttributeValue("type", p.StorageType);
                px.SetAttributeValue("value", Parameter.ToText(p.Value));
                if (p.IsReadOnly) px.SetAttributeValue("readonly", true);
                x.Add(px);
            }
        }

        #endregion

        public override string ToString() => $"{GetType().Name} {Id} \"{name}\"";
    }

    internal static class Xml
    {
        public static ElementId Id(XElement x, string attribute)
        {
            var a = x.Attribute(attribute);
            return a == null ? ElementId.InvalidElementId : new ElementId(int.Parse(a.Value, CultureInfo.InvariantCulture));
        }

        public static void SetId(XElement x, string attribute, ElementId id)
        {
            if (id != null && id != ElementId.InvalidElementId) x.SetAttributeValue(attribute, id);
        }
    }

    public partial class ElementType : Element
    {
        protected ElementType() { }
        public virtual string FamilyName => GetType().Name;
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class ParameterSet : List<Parameter>
    {
    }

    public partial class Parameter
    {
        internal readonly BuiltInParameter bip;
        internal object value;
        internal Func<object> getter;
        internal Action<object> setter;

        internal Parameter(Element owner, string name, StorageType type, BuiltInParameter bip)
        {
            Element = owner;
            Definition = new Definition(name);
            StorageType = type;
            this.bip = bip;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }
        public bool HasValue => Value != null;
        public ElementId Id => new ElementId((int)bip);

        internal object Value => getter != null ? getter() : value;

        public double AsDouble() => StorageType == StorageType.Double && Value != null ? (double)Value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && Value != null ? (int)Value : 0;
        public string AsString() => StorageType == StorageType.String ? (string)Value : null;
        public ElementId AsElementId() => StorageType == StorageType.ElementId && Value != null ? (ElementId)Value : ElementId.InvalidElementId;

        /// <summary>The value as Revit shows it: lengths in millimetres, element ids as the element's name.</summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double: return Math.Round(AsDouble() * 304.8, 6).ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId: return Element.Document?.GetElement(AsElementId())?.Name;
                default: return null;
            }
        }

        public bool SetValueString(string text)
        {
            if (StorageType == StorageType.Double && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var mm)) return Set(mm / 304.8);
            if (StorageType == StorageType.Integer && int.TryParse(text, out var i)) return Set(i);
            return false;
        }

        public bool Set(double v) => StorageType == StorageType.Double && Store(v);
        public bool Set(int v) => StorageType == StorageType.Integer && Store(v);
        public bool Set(string v) => StorageType == StorageType.String && Store(v);
        public bool Set(ElementId v) => StorageType == StorageType.ElementId && Store(v);

        private bool Store(object v)
        {
            if (IsReadOnly) throw new InvalidOperationException($"The parameter \"{Definition.Name}\" is read-only.");
            Element.Changing();
            Assign(v);
            return true;
        }

        internal void Assign(object v)
        {
            if (setter != null) setter(v);
            else value = v;
        }

        internal static string ToText(object v) =>
            v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : v?.ToString();

        internal static object FromText(StorageType type, string text)
        {
            if (text == null) return null;
            switch (type)
            {
                case StorageType.Double: return text.ToDouble();
                case StorageType.Integer: return int.Parse(text, CultureInfo.InvariantCulture);
                case StorageType.ElementId: return new ElementId(int.Parse(text, CultureInfo.InvariantCulture));
                default: return text;
            }
        }
    }

    public class Category
    {
        internal Category(Document document, BuiltInCategory bic, string name, CategoryType type)
        {
            Document = document;
            BuiltInCategory = bic;
            Name = name;
            CategoryType = type;
        }

        internal Document Document { get; }
        public BuiltInCategory BuiltInCategory { get; }
        public ElementId Id => new ElementId((int)BuiltInCategory);
        public string Name { get; }
        public CategoryType CategoryType { get; }
        public override int GetHashCode() => Id.IntegerValue;
        public override bool Equals(object obj) => obj is Category c && c.BuiltInCategory == BuiltInCategory;
        public static Category GetCategory(Document document, ElementId categoryId) => document.Settings.Categories.get_Item((BuiltInCategory)categoryId.IntegerValue);
        public static Category GetCategory(Document document, BuiltInCategory category) => document.Settings.Categories.get_Item(category);
    }

    public partial class Categories : IEnumerable<Category>
    {
        private static readonly (BuiltInCategory, string, CategoryType)[] Table =
        {
            (BuiltInCategory.OST_Walls, "Walls", CategoryType.Model),
            (BuiltInCategory.OST_Windows, "Windows", CategoryType.Model),
            (BuiltInCategory.OST_Doors, "Doors", CategoryType.Model),
            (BuiltInCategory.OST_Floors, "Floors", CategoryType.Model),
            (BuiltInCategory.OST_Roofs, "Roofs", CategoryType.Model),
            (BuiltInCategory.OST_Ceilings, "Ceilings", CategoryType.Model),
            (BuiltInCategory.OST_Lines, "Lines", CategoryType.Model),
            (BuiltInCategory.OST_Furniture, "Furniture", CategoryType.Model),
            (BuiltInCategory.OST_Columns, "Columns", CategoryType.Model),
            (BuiltInCategory.OST_GenericModel, "Generic Models", CategoryType.Model),
            (BuiltInCategory.OST_StructuralFraming, "Structural Framing", CategoryType.Model),
            (BuiltInCategory.OST_StructuralColumns, "Structural Columns", CategoryType.Model),
            (BuiltInCategory.OST_Cameras, "Cameras", CategoryType.Model),
            (BuiltInCategory.OST_Sections, "Sections", CategoryType.Annotation),
            (BuiltInCategory.OST_Grids, "Grids", CategoryType.Annotation),
            (BuiltInCategory.OST_Levels, "Levels", CategoryType.Annotation),
            (BuiltInCategory.OST_TextNotes, "Text Notes", CategoryType.Annotation),
            (BuiltInCategory.OST_Viewports, "Viewports", CategoryType.Annotation),
            (BuiltInCategory.OST_Views, "Views", CategoryType.Internal),
            (BuiltInCategory.OST_Sheets, "Sheets", CategoryType.Internal),
        };

        private readonly List<Category> list;

        internal Categories(Document document)
        {
            list = Table.Select(t => new Category(document, t.Item1, t.Item2, t.Item3)).ToList();
        }

        public Category get_Item(BuiltInCategory category) => list.FirstOrDefault(c => c.BuiltInCategory == category);
        public Category get_Item(string name) => list.FirstOrDefault(c => c.Name == name);
        public IEnumerator<Category> GetEnumerator() => list.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Settings
    {
        internal Settings(Document document) { Categories = new Categories(document); }
        public Categories Categories { get; }
    }

    public abstract class Location
    {
        internal Element Owner { get; }
        protected Location(Element owner) { Owner = owner; }
    }

    public class LocationPoint : Location
    {
        private XYZ point;
        internal LocationPoint(Element owner, XYZ point, double rotation) : base(owner) { this.point = point; Rotation = rotation; }
        public double Rotation { get; }

        public XYZ Point
        {
            get => point;
            set { Owner.Changing(); var by = value - point; point = value; Owner.Moved(by); }
        }
    }

    public class LocationCurve : Location
    {
        private Curve curve;
        internal LocationCurve(Element owner, Curve curve) : base(owner) { this.curve = curve; }

        public Curve Curve
        {
            get => curve;
            set { Owner.Changing(); curve = value; }
        }
    }

    public abstract class GeometryObject { }

    public abstract partial class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public abstract XYZ Evaluate(double parameter, bool normalized);
    }

    public class Line : Curve
    {
        private readonly XYZ start, end;
        private Line(XYZ start, XYZ end) { this.start = start; this.end = end; }

        public static Line CreateBound(XYZ start, XYZ end)
        {
            if (start.IsAlmostEqualTo(end)) throw new ArgumentException("The points are too close to make a line.");
            return new Line(start, end);
        }

        public XYZ Direction => (end - start).Normalize();
        public XYZ Origin => start;
        public override XYZ GetEndPoint(int index) => index == 0 ? start : end;
        public override double Length => start.DistanceTo(end);
        public override XYZ Evaluate(double parameter, bool normalized) => start + (end - start) * (normalized ? parameter : parameter / Length);
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; internal set; }
    }

    public partial class Level : Element
    {
        private double elevation;

        protected Level()
        {
            category = BuiltInCategory.OST_Levels;
            Bind(BuiltInParameter.LEVEL_ELEV, "Elevation", StorageType.Double, () => Elevation, v => elevation = (double)v);
            Bind(BuiltInParameter.DATUM_TEXT, "Name", StorageType.String, () => Name, v => Name = (string)v);
        }

        public double Elevation
        {
            get => elevation;
            set { Changing(); elevation = value; }
        }

        public double ProjectElevation => elevation;

        internal override void Read(XElement x)
        {
            base.Read(x);
            elevation = (double?)x.Attribute("elevation") ?? 0;
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("elevation", elevation);
        }
    }

    public class LevelType : ElementType
    {
        protected LevelType() { }
    }
}
