using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Point = System.Drawing.Point;

namespace CALVADOR.Plugin.Common.Revit.PointLine
{
    /// <summary>
    /// 当前视图在屏幕上的矩形与其缩放角点之间的线性换算
    /// </summary>
    public class ScreenClientPointUtils
    {
        private readonly Rectangle rect;
        private readonly XYZ min;
        private readonly XYZ max;

        public ScreenClientPointUtils(UIDocument uidoc)
        {
            var view = uidoc.GetOpenUIViews().First(v => v.ViewId == uidoc.ActiveView.Id);
            rect = view.GetWindowRectangle();
            var corners = view.GetZoomCorners();
            min = corners[0];
            max = corners[1];
        }

        /// <summary>
        /// 视图工作区的左下角与右上角（屏幕像素）
        /// </summary>
        public void GetWorkspaceRect(ref Point bottomLeft, ref Point topRight)
        {
            bottomLeft = new Point(rect.Left, rect.Bottom);
            topRight = new Point(rect.Right, rect.Top);
        }

        /// <summary>
        /// 屏幕点 → 视图平面上的模型点（Z 为 0）
        /// </summary>
        public XYZ SystemDisplayPointTo2ScreenXYZ(Point point) => new XYZ(
            min.X + (point.X - rect.Left) * (max.X - min.X) / (rect.Right - rect.Left),
            min.Y + (rect.Bottom - point.Y) * (max.Y - min.Y) / (rect.Bottom - rect.Top),
            0);

        /// <summary>
        /// 模型点 → 屏幕点
        /// </summary>
        public Point ViewPlan2Screen(XYZ xyz) => new Point(
            rect.Left + (int)Math.Round((xyz.X - min.X) * (rect.Right - rect.Left) / (max.X - min.X)),
            rect.Bottom - (int)Math.Round((xyz.Y - min.Y) * (rect.Bottom - rect.Top) / (max.Y - min.Y)));
    }

    public enum WorkspaceRectLineLoaction
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// 工作区矩形的一条边及其位置
    /// </summary>
    public class WorkspaceRectLine
    {
        public WorkspaceRectLine(Line spaceLine, WorkspaceRectLineLoaction loaction)
        {
            SpaceLine = spaceLine;
            Loaction = loaction;
        }

        public Line SpaceLine { get; }

        public WorkspaceRectLineLoaction Loaction { get; }
    }
}
