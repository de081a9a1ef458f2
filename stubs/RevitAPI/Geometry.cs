// Stand-in for Autodesk's RevitAPI.dll (not Revit): element geometry (a solid made of the element's
// bounding box), units, section views and their crop region. A section keeps its box in the model
// file: <ViewSection ...><sectionBox min=".." max=".." transform="origin;basisX;basisY;basisZ"/>
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public class Options
    {
        public ViewDetailLevel DetailLevel { get; set; }
        public bool ComputeReferences { get; set; }
    }

    public class GeometryElement : List<GeometryObject> { }

    /// <summary>The stand-in's elements have no family geometry, so it makes none of these.</summary>
    public class GeometryInstance : GeometryObject
    {
        internal GeometryElement geometry;
        public GeometryElement GetInstanceGeometry() => geometry;
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
    }

    public class FaceArray : List<Face> { }
    public class EdgeArray : List<Edge> { }
    public class EdgeArrayArray : List<EdgeArray> { }

    public abstract class Face : GeometryObject
    {
        public Reference Reference { get; internal set; }
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();
    }

    public class PlanarFace : Face { }

    public class Edge : GeometryObject
    {
        internal Curve curve;
        public Curve AsCurve() => curve;
    }

    /// <summary>Stand-in only: a reference to the n-th face of an element's geometry.</summary>
    internal class FaceReference : Reference
    {
        internal readonly int Index;
        internal FaceReference(Element element, int index) : base(element) { Index = index; }
    }

    public partial class Element
    {
        // corners of each face of a box, corner i having x = max if (i & 1), y = max if (i & 2), z = max if (i & 4)
        private static readonly int[][] BoxFaces = { new[] { 0, 2, 6, 4 }, new[] { 1, 3, 7, 5 }, new[] { 0, 1, 5, 4 }, new[] { 2, 3, 7, 6 }, new[] { 0, 1, 3, 2 }, new[] { 4, 5, 7, 6 } };

        /// <summary>The element's solid: its bounding box, when that has a volume.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            var b = get_BoundingBox(null);
            if (b == null || b.Max.X <= b.Min.X || b.Max.Y <= b.Min.Y || b.Max.Z <= b.Min.Z) return null;
            var corners = Enumerable.Range(0, 8).Select(i => new XYZ((i & 1) == 0 ? b.Min.X : b.Max.X, (i & 2) == 0 ? b.Min.Y : b.Max.Y, (i & 4) == 0 ? b.Min.Z : b.Max.Z)).ToList();
            var solid = new Solid();
            for (var f = 0; f < BoxFaces.Length; f++)
            {
                var face = new PlanarFace { Reference = options.ComputeReferences ? new FaceReference(this, f) : null };
                var loop = new EdgeArray();
                for (var k = 0; k < 4; k++) loop.Add(new Edge { curve = Line.CreateBound(corners[BoxFaces[f][k]], corners[BoxFaces[f][(k + 1) % 4]]) });
                face.EdgeLoops.Add(loop);
                solid.Faces.Add(face);
            }
            return new GeometryElement { solid };
        }

        public GeometryObject GetGeometryObjectFromReference(Reference reference) =>
            reference is FaceReference r && r.ElementId == Id ? ((Solid)get_Geometry(new Options { ComputeReferences = true }).First()).Faces[r.Index] : null;
    }

    public class ForgeTypeId
    {
        /// <summary>Feet in one of this unit.</summary>
        internal double Feet;
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId { Feet = 1 };
        public static ForgeTypeId Meters { get; } = new ForgeTypeId { Feet = 1 / 0.3048 };
    }

    public static class UnitUtils
    {
        public static double Convert(double value, ForgeTypeId from, ForgeTypeId to) => value * from.Feet / to.Feet;
    }

    public class CurveLoop : List<Curve>
    {
        public void Append(Curve curve) => Add(curve);
    }

    public partial class View
    {
        public ViewCropRegionShapeManager GetCropRegionShapeManager() => new ViewCropRegionShapeManager(this);
    }

    /// <summary>The crop region of a section: the rectangle of its box in the box's near plane.</summary>
    public class ViewCropRegionShapeManager
    {
        private readonly ViewSection view;

        internal ViewCropRegionShapeManager(View view) { this.view = (ViewSection)view; }

        public IList<CurveLoop> GetCropShape()
        {
            var b = view.cropBox;
            var corners = new[] { b.Min, new XYZ(b.Max.X, b.Min.Y, b.Min.Z), new XYZ(b.Max.X, b.Max.Y, b.Min.Z), new XYZ(b.Min.X, b.Max.Y, b.Min.Z) }.Select(b.Transform.OfPoint).ToList();
            var loop = new CurveLoop();
            for (var i = 0; i < 4; i++) loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            return new List<CurveLoop> { loop };
        }

        public void SetCropShape(CurveLoop boundary)
        {
            var b = view.cropBox;
            var local = boundary.Select(c => b.Transform.Inverse.OfPoint(c.GetEndPoint(0))).ToList();
            view.Changing();
            b.Min = new XYZ(local.Min(p => p.X), local.Min(p => p.Y), b.Min.Z);
            b.Max = new XYZ(local.Max(p => p.X), local.Max(p => p.Y), b.Max.Z);
        }
    }

    public partial class ViewSection
    {
        internal BoundingBoxXYZ cropBox = new BoundingBoxXYZ();

        protected ViewSection()
        {
            Bind(BuiltInParameter.VIEW_TEMPLATE_FOR_SCHEDULE, "View Template", StorageType.ElementId, () => ViewTemplateId, v => ViewTemplateId = (ElementId)v);
            Bind(BuiltInParameter.VIEWER_BOUND_OFFSET_FAR, "Far Clip Offset", StorageType.Double, () => cropBox.Max.Z - cropBox.Min.Z,
                v => cropBox.Max = new XYZ(cropBox.Max.X, cropBox.Max.Y, cropBox.Min.Z + (double)v));
            AddParameter(BuiltInParameter.VIEWER_BOUND_FAR_CLIPPING, "Far Clipping", StorageType.Integer, 1);
            AddParameter(BuiltInParameter.SECTION_COARSER_SCALE_PULLDOWN_METRIC, "Hide at scales coarser than", StorageType.Integer, 5000);
        }

        /// <summary>Draws a section: first its viewer (the mark in other views), then the view, whose id is one more.</summary>
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox)
        {
            var viewer = document.Add(Document.New<Element>());
            viewer.category = BuiltInCategory.OST_Sections;
            var view = Create<ViewSection>(document, viewFamilyTypeId, ViewFamily.Section);
            var t = sectionBox.Transform;
            view.cropBox = Box(sectionBox.Min, sectionBox.Max, new[] { t.Origin, t.BasisX, t.BasisY, t.BasisZ });
            viewer.Name = view.Name;
            return view;
        }

        private static BoundingBoxXYZ Box(XYZ min, XYZ max, XYZ[] t) =>
            new BoundingBoxXYZ { Min = min, Max = max, Transform = new Transform { Origin = t[0], BasisX = t[1], BasisY = t[2], BasisZ = t[3] } };

        internal override void Read(XElement x)
        {
            base.Read(x);
            var s = x.Element("sectionBox");
            if (s != null) cropBox = Box(XYZ.Parse((string)s.Attribute("min")), XYZ.Parse((string)s.Attribute("max")), ((string)s.Attribute("transform")).Split(';').Select(XYZ.Parse).ToArray());
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            var t = cropBox.Transform;
            x.Add(new XElement("sectionBox", new XAttribute("min", cropBox.Min), new XAttribute("max", cropBox.Max), new XAttribute("transform", string.Join(";", t.Origin, t.BasisX, t.BasisY, t.BasisZ))));
        }
    }
}
