// Stand-in for Autodesk's RevitAPI.dll (not Revit): grids and where two curves cross.
// A grid's line is its <curve start=".." end=".."/> in the model file.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult { Disjoint = 4, Overlap = 8 }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point) { XYZPoint = point; }
        public XYZ XYZPoint { get; }
    }

    public class IntersectionResultArray : List<IntersectionResult>
    {
        public int Size => Count;
    }

    public abstract partial class Curve
    {
        /// <summary>The point where two bound lines cross; the array is null when they do not.</summary>
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            XYZ p = GetEndPoint(0), r = GetEndPoint(1) - p, q = curve.GetEndPoint(0), s = curve.GetEndPoint(1) - q;
            var n = r.CrossProduct(s);
            var nn = n.DotProduct(n);
            if (nn < 1e-18 * r.DotProduct(r) * s.DotProduct(s)) return SetComparisonResult.Disjoint;
            var qp = q - p;
            double t = qp.CrossProduct(s).DotProduct(n) / nn, u = qp.CrossProduct(r).DotProduct(n) / nn;
            var point = p + r * t;
            if (t < -1e-9 || t > 1 + 1e-9 || u < -1e-9 || u > 1 + 1e-9 || !point.IsAlmostEqualTo(q + s * u, 1e-6))
                return SetComparisonResult.Disjoint;
            resultArray = new IntersectionResultArray { new IntersectionResult(point) };
            return SetComparisonResult.Overlap;
        }
    }

    public partial class Grid : Element
    {
        protected Grid() { category = BuiltInCategory.OST_Grids; }

        public Curve Curve => (Location as LocationCurve)?.Curve;
    }
}
