// Stand-in for Autodesk's RevitAPI.dll (not Revit): views and view family types.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class View : Element
    {
        private ElementId viewTemplateId = ElementId.InvalidElementId;

        protected View()
        {
            category = BuiltInCategory.OST_Views;
            Bind(BuiltInParameter.VIEW_NAME, "View Name", StorageType.String, () => Name, v => Name = (string)v);
            AddParameter(BuiltInParameter.VIEW_DETAIL_LEVEL, "Detail Level", StorageType.Integer, 2);
            AddParameter(BuiltInParameter.MODEL_GRAPHICS_STYLE, "Visual Style", StorageType.Integer, 1);
            AddParameter(BuiltInParameter.VIEW_DISCIPLINE, "Discipline", StorageType.Integer, 1);
            AddParameter(BuiltInParameter.VIEW_SCALE, "View Scale", StorageType.Integer, 100);
        }

        public virtual ViewType ViewType => ViewType.Undefined;
        public bool IsTemplate { get; internal set; }
        public Level GenLevel => Document?.GetElement(LevelId) as Level;

        public ElementId ViewTemplateId
        {
            get => viewTemplateId;
            set { Changing(); viewTemplateId = value; }
        }

        /// <summary>Checks and gives a new view its family type, name and document.</summary>
        internal static T Create<T>(Document document, ElementId viewFamilyTypeId, ViewFamily family) where T : View
        {
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            if (type == null || type.ViewFamily != family)
                throw new ArgumentException($"{viewFamilyTypeId} is not a view family type of {family}.");
            var view = Document.New<T>();
            view.typeId = viewFamilyTypeId;
            document.Add(view);
            var names = document.elements.Values.OfType<View>().Select(v => v.Name).ToList();
            var n = 1;
            while (names.Contains($"{type.Name} {n}")) n++;
            view.Name = $"{type.Name} {n}";
            return view;
        }

        internal override void Read(XElement x)
        {
            base.Read(x);
            IsTemplate = (bool?)x.Attribute("template") ?? false;
            viewTemplateId = Xml.Id(x, "viewTemplate");
            ReadOverrides(x);
            ReadFilters(x);
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            if (IsTemplate) x.SetAttributeValue("template", true);
            Xml.SetId(x, "viewTemplate", viewTemplateId);
            WriteOverrides(x);
            WriteFilters(x);
        }
    }

    public partial class ViewPlan : View
    {
        protected ViewPlan() { }
        public override ViewType ViewType => ViewType.FloorPlan;
    }

    public partial class ViewSection : View
    {
        public override ViewType ViewType => ViewType.Section;
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public partial class View3D : View
    {
        private BoundingBoxXYZ sectionBox;
        private ViewOrientation3D orientation = new ViewOrientation3D(new XYZ(-1, -1, 1), new XYZ(1, 1, 2).Normalize(), new XYZ(1, 1, -1).Normalize());

        protected View3D() { }

        public override ViewType ViewType => ViewType.ThreeD;

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) =>
            Create<View3D>(document, viewFamilyTypeId, ViewFamily.ThreeDimensional);

        public void SetSectionBox(BoundingBoxXYZ box)
        {
            Changing();
            sectionBox = new BoundingBoxXYZ { Min = box.Min, Max = box.Max };
        }

        public BoundingBoxXYZ GetSectionBox() => sectionBox == null ? null : new BoundingBoxXYZ { Min = sectionBox.Min, Max = sectionBox.Max };

        public ViewOrientation3D GetOrientation() => orientation;

        public void SetOrientation(ViewOrientation3D value)
        {
            Changing();
            orientation = value;
        }

        internal override void Read(XElement x)
        {
            base.Read(x);
            var s = x.Element("sectionBox");
            sectionBox = s == null ? null : new BoundingBoxXYZ { Min = XYZ.Parse((string)s.Attribute("min")), Max = XYZ.Parse((string)s.Attribute("max")) };
            var o = x.Element("orientation");
            if (o != null)
                orientation = new ViewOrientation3D(XYZ.Parse((string)o.Attribute("eye")), XYZ.Parse((string)o.Attribute("up")), XYZ.Parse((string)o.Attribute("forward")));
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            if (sectionBox != null) x.Add(new XElement("sectionBox", new XAttribute("min", sectionBox.Min), new XAttribute("max", sectionBox.Max)));
            x.Add(new XElement("orientation", new XAttribute("eye", orientation.EyePosition), new XAttribute("up", orientation.UpDirection),
                new XAttribute("forward", orientation.ForwardDirection)));
        }
    }

    public class ViewFamilyType : ElementType
    {
        protected ViewFamilyType() { }

        public ViewFamily ViewFamily { get; private set; }

        internal override void Read(XElement x)
        {
            base.Read(x);
            ViewFamily = (ViewFamily)Enum.Parse(typeof(ViewFamily), (string)x.Attribute("family"));
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("family", ViewFamily);
        }
    }
}
