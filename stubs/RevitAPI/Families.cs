// Stand-in for Autodesk's RevitAPI.dll (not Revit): family instances and types, floors, moving
// and copying elements, and floor plans of a level. An instance names its host in the model file:
// <FamilyInstance id="30" type="29" host="20"/>, <FamilySymbol id="29" name="600x600" family="Pit"/>.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Element
    {
        /// <summary>Stand-in only: what follows a move of the element's location point (a group moves its members).</summary>
        internal virtual void Moved(XYZ by) { }

        /// <summary>Stand-in only: moves the element's location and box.</summary>
        internal virtual void MoveBy(XYZ by)
        {
            if (Location is LocationPoint lp) lp.Point = lp.Point + by;
            if (Location is LocationCurve lc) lc.Curve = Line.CreateBound(lc.Curve.GetEndPoint(0) + by, lc.Curve.GetEndPoint(1) + by);
            if (box == null) return;
            Changing();
            box = new BoundingBoxXYZ { Min = box.Min + by, Max = box.Max + by };
        }
    }

    public partial class Level
    {
        internal override void MoveBy(XYZ by) => Elevation += by.Z;
    }

    public partial class FamilySymbol : ElementType
    {
        private string family = "";

        protected FamilySymbol() { }

        public override string FamilyName => family;

        internal override void Read(XElement x)
        {
            base.Read(x);
            family = (string)x.Attribute("family") ?? "";
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("family", family);
        }
    }

    public partial class FamilyInstance : Element
    {
        private ElementId hostId = ElementId.InvalidElementId;

        protected FamilyInstance() { }

        public Element Host => Document?.GetElement(hostId);

        internal override void Read(XElement x)
        {
            base.Read(x);
            hostId = Xml.Id(x, "host");
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            Xml.SetId(x, "host", hostId);
        }
    }

    public partial class Floor : Element
    {
        protected Floor()
        {
            category = BuiltInCategory.OST_Floors;
            Bind(BuiltInParameter.LEVEL_PARAM, "Level", StorageType.ElementId, () => LevelId, v => LevelId = (ElementId)v);
            AddParameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM, "Height Offset From Level", StorageType.Double, 0.0);
        }
    }

    public static class ElementTransformUtils
    {
        public static ICollection<ElementId> CopyElement(Document document, ElementId elementToCopy, XYZ translation)
        {
            var e = document.GetElement(elementToCopy) ?? throw new ArgumentException($"Element {elementToCopy} is not in the document.");
            var copy = (Element)Activator.CreateInstance(e.GetType(), true);
            document.Add(copy);
            copy.Read(Document.ToXml(e));
            copy.MoveBy(translation);
            return new List<ElementId> { copy.Id };
        }
    }

    public partial class ViewPlan
    {
        /// <summary>A floor plan of the level, named after it when that name is free.</summary>
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var level = document.GetElement(levelId) as Level ?? throw new ArgumentException($"{levelId} is not a level.");
            var view = Create<ViewPlan>(document, viewFamilyTypeId, ViewFamily.FloorPlan);
            view.LevelId = levelId;
            if (!document.elements.Values.OfType<View>().Any(v => v.Name == level.Name)) view.Name = level.Name;
            return view;
        }
    }
}
