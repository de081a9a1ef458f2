/*
 * Creates section views along linear elements the user picks. CustomExecute collects the picks
 * through ElementFilter_Line and then calls NewSection for each one inside a single transaction.
 * NewSection picks a straight reference line in this order: the planar-face edge nearest the
 * picked point, found by GetLine and FaceNewModelLine; the element's location line; or the chord
 * between the location curve's endpoints. It then derives a viewing direction with getNormal and
 * builds the crop box with GetSectionBox. The best distance so far is passed by reference through
 * every FaceNewModelLine call, so later faces must beat earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CALVADOR.Plugin.Common.Log;
using System.Data.SqlClient;
using System.IO.Packaging;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Revit.Widgets;
namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class QiuckParallelSection : Contracts.Revit.CustomExternalCommand
    {
        public QiuckParallelSection() { IsSingleThreadExecute = true; }
        protected override string ModuleCode => Author.Author.Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document doc = uidoc.Document;
            IList<Reference> references;
            try
            {
                // If the user cancels, PickObjects throws OperationCanceledException. The catch
                // below returns Cancelled before any transaction starts.
                references = uidoc.Selection.PickObjects(ObjectType.Element, new ElementFilter_Line(), "请选择线性构件");
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            using (Transaction transaction = new Transaction(doc, "创建平行剖面"))
            {
                // All sections share one transaction. If any NewSection call throws, Commit is not
                // reached, and disposing the started transaction rolls back the sections already
                // created.
                transaction.Start();
                foreach (Reference reference in references)
                {
                    NewSection(doc, reference);
                }
                transaction.Commit();
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// 沿线性构件创建剖面：拾取点最近的边线，没有时用构件的定位线
        /// </summary>
        internal ViewSection NewSection(Document doc, Reference reference)
        {
            Element ele = doc.GetElement(reference);
            // The selection filter only admits elements whose Location is a LocationCurve, so this
            // cast matches what can be picked.
            Curve curve = (ele.Location as LocationCurve).Curve;
            // A non-line location curve, such as an arc, is replaced by the straight chord between
            // its two endpoints.
            Line line = GetLine(ele, reference.GlobalPoint, doc) ?? curve as Line ?? Line.CreateBound(curve.GetEndPoint(0), curve.GetEndPoint(1));
            // For a line along X, getNormal gives X×Y = (0,0,1), so viewdir = X×Z = (0,-1,0): the
            // section looks across the element, perpendicular to it.
            XYZ viewdir = line.Direction.CrossProduct(getNormal(line.Direction)).Normalize();
            // The box is centred on the line's midpoint, found with normalized parameter 0.5, and
            // its width follows the line length.
            BoundingBoxXYZ box = GetSectionBox(viewdir, line.Evaluate(0.5, true), line.Length);
            // First throws if the document has no section view family type.
            ElementId typeId = doc.TCollector<ViewFamilyType>().First(f => f.ViewFamily == ViewFamily.Section).Id;
            return ViewSection.CreateSection(doc, typeId, box);
        }

        private BoundingBoxXYZ GetSectionBox(XYZ viewdir, XYZ globalPoint, double len)
        {
            // With viewdir = (0,-1,0), localY = Z×(-Y) = (1,0,0). The box axes are then X, Z and
            // -Y, a right-handed frame whose X runs along the element.
            XYZ localY = XYZ.BasisZ.CrossProduct(viewdir);
            //创建视图剖切框
            Transform tran = Transform.Identity;
            tran.BasisX = localY;
            tran.BasisY = XYZ.BasisZ;
            tran.BasisZ = viewdir;
            tran.Origin = globalPoint;
            BoundingBoxXYZ boundingBoxXYZ = new BoundingBoxXYZ()
            {
                Transform = tran
            };
            // m to feet
            double m2f = UnitUtils.Convert(1, UnitTypeId.Meters, UnitTypeId.Feet);
            // Only the vertical range is converted from metres (±5 m). The ±5 padding on the box
            // width and the depth of 5 stay in Revit's internal feet. Example: a 10 ft line gives
            // a width from -10 to 10.
            boundingBoxXYZ.Min = new XYZ(-len / 2 - 5, -5 * m2f, 0);
            boundingBoxXYZ.Max = new XYZ(len / 2 + 5, 5 * m2f, 5);
            return boundingBoxXYZ;
        }

        /// <summary>
        /// 根据方向向量获取法向量
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public XYZ getNormal(XYZ dir)
        {
            XYZ v = null;
            if (dir.IsParallel(XYZ.BasisX))
            {
                v = dir.CrossProduct(XYZ.BasisY).Normalize();
            }
            else if (dir.IsParallel(XYZ.BasisY))
            {
                v = dir.CrossProduct(XYZ.BasisX).Normalize();
            }
            else if (dir.IsParallel(XYZ.BasisZ))
            {
                v = dir.CrossProduct(XYZ.BasisX);
            }
            else
            {
                // For a horizontal dir (a,b,0), this yields (0,0,-b). NewSection then normalizes
                // dir×(0,0,-b) = (-b²,ab,0) into a horizontal direction perpendicular to dir.
                v = dir.CrossProduct(XYZ.BasisX);
            }
            return v;
        }




        /// <summary>
        /// Returns null when no qualifying edge lies within dis of the point, or when reading the
        /// geometry throws. NewSection then falls back to the location curve.
        /// </summary>
        private Line GetLine(Element ele, XYZ point, Document doc)
        {
            Line outLine = null;
            try
            {

                double dis = 100;//最大距离
                                 //遍历所有的平面找到距离点最近的平面线
                Options opt = new Options();
                opt.DetailLevel = ViewDetailLevel.Fine;
                // References are required because FaceNewModelLine looks up each face again
                // through its Reference.
                opt.ComputeReferences = true;//包含参考，选择面时用
                GeometryElement gele = ele.get_Geometry(opt);
                foreach (GeometryObject i in gele)
                {
                    if (i is Solid)
                    {
                        Solid sld = i as Solid;
                        foreach (object j in sld.Faces)
                        {
                            if (j is PlanarFace)
                            {
                                PlanarFace pf = j as PlanarFace;
                                outLine = FaceNewModelLine(doc, pf.Reference, point, ref dis, outLine);
                                continue;
                            }
                        }
                    }
                    else if (i is GeometryInstance)
                    {
                        GeometryInstance gi = i as GeometryInstance;
                        // Family instances keep their solids inside a GeometryInstance.
                        // GetInstanceGeometry returns them in model coordinates.
                        GeometryElement gef = gi.GetInstanceGeometry();
                        foreach (GeometryObject j in gef)
                        {
                            if (j is Solid)
                            {
                                Solid sld = j as Solid;
                                foreach (object k in sld.Faces)
                                {
                                    if (k is PlanarFace)
                                    {
                                        PlanarFace pf = k as PlanarFace;
                                        outLine = FaceNewModelLine(doc, pf.Reference, point, ref dis, outLine);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                outLine = null;
            }
            return outLine;
        }

        /// <summary>
        /// Returns the closer of minLine and this face's best qualifying edge, and lowers minDis to
        /// match. If an exception occurs, the rest of this face is skipped and the best line so far
        /// is returned.
        /// </summary>
        private Line FaceNewModelLine(Document doc, Reference reference, XYZ point, ref double minDis, Line minLine)
        {
            try
            {
                Element ele = doc.GetElement(reference.ElementId);
                //获取仅平面线集合
                EdgeArrayArray ea = (ele.GetGeometryObjectFromReference(reference) as PlanarFace).EdgeLoops;
                foreach (EdgeArray i in ea)
                {
                    foreach (Edge j in i)
                    {
                        if (j.AsCurve() is Line)
                        {
                            var l = j.AsCurve() as Line;
                            // An edge qualifies if its endpoints share the same Y, or otherwise
                            // the same Z, within 1e-6.
                            bool isParallel = Math.Abs(l.GetEndPoint(0).Y - l.GetEndPoint(1).Y) <= 1e-6;
                            if (!isParallel)
                            {
                                isParallel = Math.Abs(l.GetEndPoint(0).Z - l.GetEndPoint(1).Z) <= 1e-6;
                            }
                            if (isParallel)
                            {
                                // The edge midpoint is flattened to Z = 0, while the picked point
                                // keeps its own Z.
                                var p = new XYZ(l.Evaluate(0.5, true).X, l.Evaluate(0.5, true).Y, 0);
                                Line ml = Line.CreateBound(p, point);
                                // The strict comparison keeps the earlier edge when two edges are
                                // equally close.
                                if (minDis > ml.Length)
                                {
                                    minDis = ml.Length;
                                    minLine = l;
                                }
                                continue;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return minLine;
        }

        public class ElementFilter_Line : ISelectionFilter
        {
            public bool AllowElement(Element ele) => ele.Location is LocationCurve;
            /// <summary>
            /// Any reference on an allowed element is accepted, so the picked point can lie on any
            /// of its faces.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position) { return true; }
        }
    }
}
