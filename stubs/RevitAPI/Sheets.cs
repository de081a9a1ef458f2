// Stand-in for Autodesk's RevitAPI.dll (not Revit): sheets and the viewports that place views on them.
//   <ViewSheet id="30" name="Plans" number="A101"/>
//   <Viewport id="50" owner="30" view="10" type="40"/>   (owner: the sheet; type: an ElementType of OST_Viewports)
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ViewSheet : View
    {
        protected ViewSheet()
        {
            category = BuiltInCategory.OST_Sheets;
        }

        public override ViewType ViewType => ViewType.DrawingSheet;
        public string SheetNumber { get; private set; } = "";

        internal override void Read(XElement x)
        {
            base.Read(x);
            SheetNumber = (string)x.Attribute("number") ?? "";
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("number", SheetNumber);
        }
    }

    public partial class Viewport : Element
    {
        protected Viewport()
        {
            category = BuiltInCategory.OST_Viewports;
        }

        /// <summary>The sheet that the viewport stands on: its owner view.</summary>
        public ElementId SheetId => OwnerViewId;
        public ElementId ViewId { get; private set; } = ElementId.InvalidElementId;

        internal override void Read(XElement x)
        {
            base.Read(x);
            ViewId = Xml.Id(x, "view");
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            Xml.SetId(x, "view", ViewId);
        }
    }
}
