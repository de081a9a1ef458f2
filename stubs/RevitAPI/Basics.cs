// Stand-in for Autodesk's RevitAPI.dll (not Revit): the value types, enums, attributes and
// exceptions that the add-in calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }
    public enum RegenerationOption { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { Option = option; }
        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.OperationCanceledException
    {
        public OperationCanceledException() : base("The user aborted the pick operation.") { }
    }
}

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public static readonly ElementId InvalidElementId = new ElementId(-1);
        public ElementId(int id) { IntegerValue = id; }
        public ElementId(BuiltInCategory category) { IntegerValue = (int)category; }
        public ElementId(BuiltInParameter parameter) { IntegerValue = (int)parameter; }
        public int IntegerValue { get; }
        public bool Equals(ElementId other) => other is not null && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString(CultureInfo.InvariantCulture);
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class XYZ
    {
        public static readonly XYZ Zero = new XYZ(0, 0, 0);
        public static readonly XYZ BasisX = new XYZ(1, 0, 0);
        public static readonly XYZ BasisY = new XYZ(0, 1, 0);
        public static readonly XYZ BasisZ = new XYZ(0, 0, 1);
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { var l = GetLength(); return l == 0 ? this : this / l; }
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public bool IsAlmostEqualTo(XYZ o) => DistanceTo(o) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) < tolerance;
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => new XYZ(-a.X, -a.Y, -a.Z);
        public static XYZ operator *(XYZ a, double f) => new XYZ(a.X * f, a.Y * f, a.Z * f);
        public static XYZ operator *(double f, XYZ a) => a * f;
        public static XYZ operator /(XYZ a, double f) => new XYZ(a.X / f, a.Y / f, a.Z / f);
        public override string ToString() => Format(this);

        internal static string Format(XYZ p) => string.Join(",", new[] { p.X, p.Y, p.Z }.Format());
        internal static XYZ Parse(string text)
        {
            var v = text.Split(',');
            return new XYZ(v[0].ToDouble(), v[1].ToDouble(), v[2].ToDouble());
        }
    }

    internal static class Invariant
    {
        public static double ToDouble(this string s) => double.Parse(s, CultureInfo.InvariantCulture);
        public static IEnumerable<string> Format(this IEnumerable<double> values)
        {
            foreach (var v in values) yield return Math.Round(v, 9).ToString("R", CultureInfo.InvariantCulture);
        }
    }

    public class Color
    {
        public static Color InvalidColorValue => new Color(0, 0, 0) { IsValid = false };
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public bool IsValid { get; private set; } = true;
        public override bool Equals(object obj) => obj is Color c && c.Red == Red && c.Green == Green && c.Blue == Blue && c.IsValid == IsValid;
        public override int GetHashCode() => (Red << 16) | (Green << 8) | Blue;
        public override string ToString() => IsValid ? $"{Red},{Green},{Blue}" : "invalid";
    }

    public class Transform
    {
        public static Transform Identity => new Transform();
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
        public Transform Inverse
        {
            get
            {
                // the bases are orthonormal in every use here, so the inverse is the transpose
                var t = new Transform
                {
                    BasisX = new XYZ(BasisX.X, BasisY.X, BasisZ.X),
                    BasisY = new XYZ(BasisX.Y, BasisY.Y, BasisZ.Y),
                    BasisZ = new XYZ(BasisX.Z, BasisY.Z, BasisZ.Z),
                };
                t.Origin = -t.OfVector(Origin);
                return t;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
    }

    public class ElementSet : List<Element> { }

    public enum StorageType { None = 0, Integer = 1, Double = 2, String = 3, ElementId = 4 }
    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }
    public enum TransactionStatus { Uninitialized = 0, Started = 1, RolledBack = 2, Committed = 3, Error = 5 }
    public enum ViewFamily { Invalid = 101, ThreeDimensional = 102, Schedule = 105, Sheet = 107, Drafting = 108, FloorPlan = 109, CeilingPlan = 111, Section = 112, Detail = 113, Elevation = 114, Legend = 117, StructuralPlan = 120 }
    public enum ViewType { Undefined = 0, FloorPlan = 1, CeilingPlan = 2, Elevation = 3, ThreeD = 4, Schedule = 5, DrawingSheet = 6, DraftingView = 10, Legend = 11, EngineeringPlan = 115, Section = 117, Detail = 118 }
    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    // Revit's own integer values; the add-in casts raw numbers to these.
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Roofs = -2000035,
        OST_Ceilings = -2000038,
        OST_Lines = -2000051,
        OST_Furniture = -2000080,
        OST_Columns = -2000100,
        OST_GenericModel = -2000151,
        OST_Sections = -2000200,
        OST_Grids = -2000220,
        OST_Levels = -2000240,
        OST_Views = -2000279,
        OST_TextNotes = -2000300,
        OST_Cameras = -2000500,
        OST_Viewports = -2000510,
        OST_StructuralFraming = -2001320,
        OST_StructuralColumns = -2001330,
        OST_Sheets = -2003100,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        VIEW_NAME = -1005112,
        VIEW_DISCIPLINE = -1005163,
        LEVEL_ELEV = -1007102,
        VIEW_DETAIL_LEVEL = -1011002,
        MODEL_GRAPHICS_STYLE = -1005165,
        DATUM_TEXT = -1008000,
        ALL_MODEL_INSTANCE_COMMENTS = -1010106,
        VIEWER_BOUND_OFFSET_FAR = -1005104,
        VIEWER_BOUND_FAR_CLIPPING = -1005123,
        VIEW_SCALE = -1005150,
        VIEW_TEMPLATE_FOR_SCHEDULE = -1005199,
        SECTION_COARSER_SCALE_PULLDOWN_METRIC = -1006613,
        FLOOR_HEIGHTABOVELEVEL_PARAM = -1001951,
        LEVEL_PARAM = -1001952,
        GROUP_OFFSET_FROM_LEVEL = -1133501,
    }
}

namespace Autodesk.Revit.DB
{
    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}
