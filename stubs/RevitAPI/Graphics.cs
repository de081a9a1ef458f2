// Stand-in for Autodesk's RevitAPI.dll (not Revit): graphic overrides of elements and categories
// in a view, fill patterns (<FillPatternElement name="<Solid fill>" solid="true"/>) and text notes.
// A view keeps its overrides in the model file as
// <override element="20" CutForegroundPatternColor="255,0,0" Transparency="50" .../>
// (category="OST_Walls" for a category's override).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class OverrideGraphicSettings
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private T Get<T>(string name, T otherwise) => values.TryGetValue(name, out var v) ? (T)v : otherwise;

        private OverrideGraphicSettings Put(string name, object value)
        {
            values[name] = value;
            return this;
        }

        public Color CutForegroundPatternColor => Get(nameof(CutForegroundPatternColor), Color.InvalidColorValue);
        public ElementId CutForegroundPatternId => Get(nameof(CutForegroundPatternId), ElementId.InvalidElementId);
        public Color CutBackgroundPatternColor => Get(nameof(CutBackgroundPatternColor), Color.InvalidColorValue);
        public ElementId CutBackgroundPatternId => Get(nameof(CutBackgroundPatternId), ElementId.InvalidElementId);
        public Color SurfaceForegroundPatternColor => Get(nameof(SurfaceForegroundPatternColor), Color.InvalidColorValue);
        public ElementId SurfaceForegroundPatternId => Get(nameof(SurfaceForegroundPatternId), ElementId.InvalidElementId);
        public Color SurfaceBackgroundPatternColor => Get(nameof(SurfaceBackgroundPatternColor), Color.InvalidColorValue);
        public ElementId SurfaceBackgroundPatternId => Get(nameof(SurfaceBackgroundPatternId), ElementId.InvalidElementId);
        public Color ProjectionLineColor => Get(nameof(ProjectionLineColor), Color.InvalidColorValue);
        public ElementId ProjectionLinePatternId => Get(nameof(ProjectionLinePatternId), ElementId.InvalidElementId);
        public int Transparency => Get(nameof(Transparency), 0);

        public OverrideGraphicSettings SetCutForegroundPatternColor(Color c) => Put(nameof(CutForegroundPatternColor), c);
        public OverrideGraphicSettings SetCutForegroundPatternId(ElementId id) => Put(nameof(CutForegroundPatternId), id);
        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color c) => Put(nameof(CutBackgroundPatternColor), c);
        public OverrideGraphicSettings SetCutBackgroundPatternId(ElementId id) => Put(nameof(CutBackgroundPatternId), id);
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) => Put(nameof(SurfaceForegroundPatternColor), c);
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) => Put(nameof(SurfaceForegroundPatternId), id);
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color c) => Put(nameof(SurfaceBackgroundPatternColor), c);
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) => Put(nameof(SurfaceBackgroundPatternId), id);
        public OverrideGraphicSettings SetProjectionLineColor(Color c) => Put(nameof(ProjectionLineColor), c);
        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId id) => Put(nameof(ProjectionLinePatternId), id);

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency)
        {
            if (transparency < 0 || transparency > 100) throw new ArgumentOutOfRangeException(nameof(transparency));
            return Put(nameof(Transparency), transparency);
        }

        internal XElement ToXml(string key, object value)
        {
            var x = new XElement("override", new XAttribute(key, value));
            foreach (var kv in values) x.SetAttributeValue(kv.Key, kv.Value);
            return x;
        }

        internal static OverrideGraphicSettings FromXml(XElement x)
        {
            var o = new OverrideGraphicSettings();
            foreach (var a in x.Attributes().Where(a => a.Name != "element" && a.Name != "category"))
            {
                var n = a.Name.LocalName;
                if (n == nameof(Transparency)) o.values[n] = int.Parse(a.Value);
                else if (n.EndsWith("Id")) o.values[n] = new ElementId(int.Parse(a.Value));
                else
                {
                    var rgb = a.Value.Split(',');
                    o.values[n] = rgb.Length == 3 ? new Color(byte.Parse(rgb[0]), byte.Parse(rgb[1]), byte.Parse(rgb[2])) : Color.InvalidColorValue;
                }
            }
            return o;
        }
    }

    public partial class View
    {
        private readonly Dictionary<int, OverrideGraphicSettings> elementOverrides = new Dictionary<int, OverrideGraphicSettings>();
        private readonly Dictionary<BuiltInCategory, OverrideGraphicSettings> categoryOverrides = new Dictionary<BuiltInCategory, OverrideGraphicSettings>();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings settings)
        {
            if (Document.GetElement(elementId) == null) throw new ArgumentException($"Element {elementId} is not in the document.");
            Changing();
            elementOverrides[elementId.IntegerValue] = Copy(settings);
        }

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            elementOverrides.TryGetValue(elementId.IntegerValue, out var o) ? Copy(o) : new OverrideGraphicSettings();

        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings settings)
        {
            Changing();
            categoryOverrides[(BuiltInCategory)categoryId.IntegerValue] = Copy(settings);
        }


        private static OverrideGraphicSettings Copy(OverrideGraphicSettings o)
        {
            var copy = new OverrideGraphicSettings();
            foreach (var kv in o.values) copy.values[kv.Key] = kv.Value;
            return copy;
        }

        private void ReadOverrides(XElement x)
        {
            elementOverrides.Clear();
            categoryOverrides.Clear();
            foreach (var o in x.Elements("override"))
            {
                if (o.Attribute("element") != null) elementOverrides[(int)o.Attribute("element")] = OverrideGraphicSettings.FromXml(o);
                else categoryOverrides[(BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)o.Attribute("category"))] = OverrideGraphicSettings.FromXml(o);
            }
        }

        private void WriteOverrides(XElement x)
        {
            foreach (var kv in elementOverrides.Where(kv => kv.Value.values.Count > 0)) x.Add(kv.Value.ToXml("element", kv.Key));
            foreach (var kv in categoryOverrides.Where(kv => kv.Value.values.Count > 0)) x.Add(kv.Value.ToXml("category", kv.Key));
        }
    }

    public partial class FillPatternElement : Element
    {
        private bool solid;

        protected FillPatternElement() { }

        public FillPattern GetFillPattern() => new FillPattern(solid);

        internal override void Read(XElement x)
        {
            base.Read(x);
            solid = (bool?)x.Attribute("solid") ?? false;
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            if (solid) x.SetAttributeValue("solid", true);
        }
    }

    public class FillPattern
    {
        internal FillPattern(bool isSolidFill) { IsSolidFill = isSolidFill; }

        public bool IsSolidFill { get; }
    }

    public partial class TextNoteType : ElementType
    {
        protected TextNoteType() { }
    }

    public partial class TextNote : Element
    {
        private string text = "";

        protected TextNote()
        {
            category = BuiltInCategory.OST_TextNotes;
        }

        public string Text
        {
            get => text;
            set { Changing(); text = value; }
        }

        internal override void Read(XElement x)
        {
            base.Read(x);
            text = (string)x.Attribute("text") ?? "";
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("text", text);
        }
    }
}
