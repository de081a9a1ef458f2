// Stand-in for Autodesk's RevitAPI.dll (not Revit): CAD imports and the files they come from,
// and text notes made in a view. An import is placed by its point and rotation, its type keeps
// the file's path (relative to the model's folder, or absolute):
//   <CADLinkType id="40" name="plan.dxf" path="plan.dxf"/>
//   <ImportInstance id="41" name="plan.dxf" type="40" owner="10"><point xyz="10,5,0" rotation="0"/></ImportInstance>
using System;
using System.IO;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class CADLinkType : ElementType
    {
        private string path = "";

        protected CADLinkType() { }

        public ExternalFileReference GetExternalFileReference() =>
            new ExternalFileReference(Path.Combine(Path.GetDirectoryName(Document.PathName) ?? "", path));

        internal override void Read(XElement x)
        {
            base.Read(x);
            path = (string)x.Attribute("path") ?? "";
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("path", path);
        }
    }

    public class ImportInstance : Element
    {
        protected ImportInstance() { }

        /// <summary>From the CAD file's coordinates (in feet) to the model's: the import's point and rotation.</summary>
        public Transform GetTotalTransform()
        {
            var place = Location as LocationPoint;
            var angle = place?.Rotation ?? 0;
            return new Transform
            {
                Origin = place?.Point ?? XYZ.Zero,
                BasisX = new XYZ(Math.Cos(angle), Math.Sin(angle), 0),
                BasisY = new XYZ(-Math.Sin(angle), Math.Cos(angle), 0),
            };
        }
    }

    public partial class TextNote
    {
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            if (!(document.GetElement(viewId) is View) || !(document.GetElement(typeId) is TextNoteType))
                throw new ArgumentException("The view or the text note type is not valid.");
            var note = Document.New<TextNote>();
            note.text = text;
            note.typeId = typeId;
            note.OwnerViewId = viewId;
            note.Location = new LocationPoint(note, position, 0);
            document.Add(note);
            return note;
        }
    }
}
