/*
 * Keeps small floating windows showing grid names pinned to the edges of the Revit drawing area
 * while a plan view is active. A command flips a static start flag and raises an external event.
 * That callback either starts a one-second WinForms timer or resets every window and stops the
 * timer. Each tick finds the grids in the active plan view, turns the drawing area's screen
 * rectangle into four model-space edge lines, and intersects each grid with them. Up to two
 * windows per grid are then moved to the hit points. Windows sit in one static pool keyed by grid
 * name and slot, and are reset rather than taken out of the list.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Revit.PointLine;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using Line = Autodesk.Revit.DB.Line;
using MessageBox = System.Windows.MessageBox;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Timer = System.Windows.Forms.Timer;
using View = Autodesk.Revit.DB.View;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View.FloatingAxisSymbol;

#endregion

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Almost all state is static, so it is shared by every instance of the command and survives
    /// between runs; only the start flag decides what the next external event does.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FloatingAxisSymbol : CustomExternalCommand
    {
        private static RevitEventHandler revitEvent = new RevitEventHandler();
        private ScreenClientPointUtils revitPointUtils;
        /// <summary>
        /// Pool of symbol windows shared by all ticks. Entries are only ever added, in
        /// SetWindowLocation; a window whose Id is blank is treated as idle and reused before a new
        /// one is created.
        /// </summary>
        private static List<FloatingAxisSymbolWPF> lstFloatingAxisSymbol = new List<FloatingAxisSymbolWPF>();
        /// <summary>
        /// Captured in ExternalEvents so the timer tick, which has no command data, can reach the
        /// active document and view.
        /// </summary>
        static UIApplication uiApp;

        private static EventHandler<IdlingEventArgs> idling;
        /// <summary>
        ///     轴号坐标更新事件
        /// </summary>
        static EventHandler<DocumentChangedEventArgs> documentChanged;

        /// <summary>
        /// UpdateFloatingAxisSymbols takes (object, object), which converts to EventHandler because
        /// the second parameter accepts EventArgs.
        /// </summary>
        static EventHandler myTimerCallback = UpdateFloatingAxisSymbols;
        static Timer myTimer = new Timer();
        /// <summary>
        /// Milliseconds between timer ticks, so symbol positions refresh about once a second.
        /// </summary>
        static int interval = 1000;

        /// <summary>
        /// Remembers that the last tick found no active document or view, so the pool is reset only
        /// on the first such tick and not again on every following one.
        /// </summary>
        private static bool isClose = false;

        private static bool IsStart { get; set; }

        /// <summary>
        ///     0.插件执行时切换轴号悬浮显示的加载状态
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            if (IsStart)
            {
                MessageBox.Show("点击关闭加载，加载状态停止变化加载");
                IsStart = false;
            }
            else
            {
                MessageBox.Show("点击加载轴号状态");
                IsStart = true;
            }
            // The timer is not started or stopped here. ExternalEvents does that work and reads
            // IsStart exactly as it was just toggled.
            revitEvent.Raise(ExternalEvents);
            return Result.Succeeded;
        }

        private void ExternalEvents(UIApplication uiApplication, object @object)
        {
            if (IsStart)
            {
                uiApp = uiApplication;
                // The handler is added again on every start, and the interval is set after
                // Enabled, so the first tick after starting already uses the one-second interval.
                myTimer.Tick += myTimerCallback;
                myTimer.Enabled = true;
                myTimer.Interval = interval;
                myTimer.Start();
            }
            else
            {
                //实例占用资源，需遍历释放
                foreach (var i in lstFloatingAxisSymbol)
                {
                    i.Reset();
                }
                // The stop branch only touches the timer if it is running. The windows are reset
                // either way.
                if (myTimer.Enabled)
                {
                    myTimer.Stop(); // 如果已经在运行，则停止计时器
                    myTimer.Tick -= myTimerCallback; // 移除之前注册的事件处理程序（如果有）
                    myTimer.Dispose(); // 释放资源
                }
            }
        }

        static void Application_DocumentChanged(object sender, object e)
        {
           
        }
        /// <summary>
        ///     1.操作掉事件自开始更新到关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void IdlingHandler(object sender, IdlingEventArgs args)
        {
            // Runs the same refresh as a timer tick. The idling arguments are not passed on.
            UpdateFloatingAxisSymbols(sender, null);
        }
        /// <summary>
        ///     2.在视图方向改变时更新轴号悬浮显示状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UpdateFloatingAxisSymbols(object sender, object e)
        {
            if (uiApp == null || uiApp.ActiveUIDocument == null || uiApp.ActiveUIDocument.ActiveView == null)
            {
                // When there is no application, document or view, windows are hidden once and the
                // flag stays set until a tick finds a view again.
                if (!isClose)
                {
                    lstFloatingAxisSymbol.ForEach(i => i.Reset());
                }
                isClose = true;
                return;
            }
            isClose = false;
            ViewPlan activeView = uiApp.ActiveUIDocument.ActiveView as ViewPlan;

            // Only plan views are handled. Any other view type, such as a section or 3D view,
            // hides every window on each tick.
            if (activeView == null)
            {
                lstFloatingAxisSymbol.ForEach(i => i.Reset());
                return;
            }
            FilteredElementCollector cll =
                new FilteredElementCollector(uiApp.ActiveUIDocument.Document, uiApp.ActiveUIDocument.ActiveView.Id);

            List<Grid> lstGrid = cll.OfCategory(BuiltInCategory.OST_Grids)
                .OfClass(typeof(Grid)).Cast<Grid>().ToList();
            ScreenClientPointUtils revitPointUtils = new ScreenClientPointUtils(uiApp.ActiveUIDocument);
            Point bottomLeft = default, topRight = default;
            // Fills the two corners of the drawing area in screen pixels; these feed the four edge
            // lines built next.
            revitPointUtils.GetWorkspaceRect(ref bottomLeft, ref topRight);
            var lstWorkspaceRectLine = SystemDisplayConverToWorkspaceRectLine(bottomLeft, topRight, revitPointUtils);

            foreach (var grid in lstGrid)
            {
                Placement(grid, lstWorkspaceRectLine, revitPointUtils);
            }
            //移除上一个视图中的存在下一个视图中不存在的轴号
            List<FloatingAxisSymbolWPF> lstRemoveWPF = lstFloatingAxisSymbol.Except(lstGrid.Join(lstFloatingAxisSymbol, t => t.Name, (s) => s.GridName, (t, s) => s)).ToList();
            // The join keeps windows whose GridName matches a grid in the current view, so the
            // windows left over belong to grids not shown here, for example after switching to
            // another plan, and are reset.
            lstRemoveWPF.ForEach(i => i.Reset());
        }

        /// <summary>
        /// 根据提供的点信息创建由四条线段组成的矩形路径，并将其转换为 WorkspaceRectLine 对象的列表。
        /// </summary>
        /// <param name="bottomLeft">表示矩形左下角的 Point 对象。</param>
        /// <param name="topRight">表示矩形右上角的 Point 对象。</param>
        /// <param name="revitPointUtils">用于处理 Revit 点相关操作的工具对象。</param>
        /// <returns>返回一个包含四条 WorkspaceRectLine 的列表，代表矩形的四个边。</returns>
        private static List<WorkspaceRectLine> SystemDisplayConverToWorkspaceRectLine(Point bottomLeft, Point topRight, ScreenClientPointUtils revitPointUtils)
        {
            // The edges are listed in the order Left, Top, Right, Bottom.
            // CheckIsGridIntersectWorkspaceRect walks them in this order, so window slot 0 always
            // goes to the first edge hit in this sequence.
            return new List<WorkspaceRectLine>
            {
                // 创建从左下角到左上角的工作区矩形线条
                CreateWorkspaceRectLine(bottomLeft,
                    new Point(bottomLeft.X, topRight.Y),
                    WorkspaceRectLineLoaction.Left,
                    revitPointUtils),

                // 创建从左上角到右上角的工作区矩形线条
                CreateWorkspaceRectLine(new Point(bottomLeft.X, topRight.Y), topRight,
                    WorkspaceRectLineLoaction.Top,
                    revitPointUtils),

                // 创建从右上角到右下角的工作区矩形线条
                CreateWorkspaceRectLine(topRight, new Point(topRight.X, bottomLeft.Y),
                    WorkspaceRectLineLoaction.Right,
                    revitPointUtils),

                // 创建从右下角到左下角的工作区矩形线条
                CreateWorkspaceRectLine(new Point(topRight.X, bottomLeft.Y), bottomLeft,
                    WorkspaceRectLineLoaction.Bottom,
                    revitPointUtils)
            };
        }



        /// <summary>
        /// 根据提供的坐标点和位置枚举创建一个工作区矩形线条对象。
        /// 这个方法通过使用 ScreenClientPointUtils 的 SystemDisplayPointTo2ScreenXYZ 方法
        /// 将源点和目标点转换为屏幕坐标系中的 XYZ 实例，并基于这些实例创建一个线条。
        /// 最后，该线条会被封装在 WorkspaceRectLine 对象中，并返回该对象。
        /// </summary>
        /// <param name="linePoint">线段起点坐标</param>
        /// <param name="linePoint1">线段终点坐标</param>
        /// <param name="loaction">线段在工作区的位置</param>
        /// <param name="revitPointUtils">用于处理 Revit 坐标转换的工具对象</param>
        /// <returns>包含线条和位置信息的 WorkspaceRectLine 对象</returns>
        private static WorkspaceRectLine CreateWorkspaceRectLine(Point linePoint, Point linePoint1, WorkspaceRectLineLoaction loaction, ScreenClientPointUtils revitPointUtils)
        {
            // Both screen corners are mapped into model space so they can be intersected with grid
            // curves. Line.CreateBound rejects endpoints closer than Revit's short-curve
            // tolerance, so a drawing area with zero width or height cannot produce these lines.
            return new WorkspaceRectLine(
                Line.CreateBound(revitPointUtils.SystemDisplayPointTo2ScreenXYZ(linePoint),
                    revitPointUtils.SystemDisplayPointTo2ScreenXYZ(linePoint1)), loaction);
        }

        /// <summary>
        /// 处理网格元素的放置逻辑，判断网格是否与给定的工作区矩形线条相交，
        /// 并根据相交情况设置相应的窗口位置。
        /// </summary>
        /// <param name="grid">表示网格的对象实例</param>
        /// <param name="lstWorkspaceRectLine">包含工作区矩形线条的集合</param>
        /// <param name="revitPointUtils">用于处理 Revit 点的工具类</param>
        static void Placement(Grid grid, List<WorkspaceRectLine> lstWorkspaceRectLine, ScreenClientPointUtils revitPointUtils)
        {
            //网格线是否在block内
            List<Point> lstIntersectPosetion;
            bool intersects = CheckIsGridIntersectWorkspaceRect(grid, lstWorkspaceRectLine, out lstIntersectPosetion, revitPointUtils);
            //用于判断个悬浮窗是否移除
            int[] intRang = { 0, 1 };
            string gridName = grid.Name;

            //设置悬浮窗，并记录悬浮窗数量
            if (lstIntersectPosetion.Count < 3)
            {
                for (int i = 0; i < lstIntersectPosetion.Count; i++)
                {
                    SetWindowLocation(grid, lstIntersectPosetion[i], i);
                }
                //裁切标识位，删除标识位窗口
                IEnumerable<int> unused = intRang.Except(lstIntersectPosetion.Select(t => lstIntersectPosetion.IndexOf(t)));
                // One point leaves slot 1 unused, so window name_1 is reset. No points leave both
                // slots unused and only name_0 is reset here; the block below resets both anyway.
                if (unused.Any())
                {
                    RemoveWindow($"{gridName}_{unused.First()}");
                }
            }
            if (!intersects)
            {
                RemoveWindow($"{gridName}_{0}");
                RemoveWindow($"{gridName}_{1}");
            }

        }
        /// <summary>
        /// 根据指定的ID查找并重置相应的悬浮窗口。
        /// </summary>
        /// <param name="id">要查找并重置的悬浮窗口的标识符。</param>
        static void RemoveWindow(string id)
        {
            //根据identify取消窗口标识位
            var window = lstFloatingAxisSymbol.FirstOrDefault(t => t.Id.Equals(id));
            if (window != null)
            {
                window.Reset();
            }
        }

        /// <summary>
        /// 计算轴网格点与设置的矩形工作区是否有交点
        /// </summary>
        /// <param name="grid">轴网格对象</param>
        /// <param name="lstWorkspaceRectLine">填充数据筛出后的矩形工作区四个边</param>
        /// <param name="lstIntersectPosetion">矩形工作区中与网格点有交点的集合</param>
        /// <param name="revitPointUtils">revit中的坐标转换点</param>
        /// <returns></returns>
        private static bool CheckIsGridIntersectWorkspaceRect(Grid grid, List<WorkspaceRectLine> lstWorkspaceRectLine, out List<Point> lstIntersectPosetion, ScreenClientPointUtils revitPointUtils)
        {
            bool result = false;
            lstIntersectPosetion = new List<Point>();
            int svgWidthAndHeight = FloatingAxisSymbolWPF.WidthAndHeight / 2;
            for (int j = 0; j < lstWorkspaceRectLine.Count; j++)
            {
                //生成每一条筛出的边，与部门网格线进行交点判断
                lstWorkspaceRectLine[j].SpaceLine.Intersect(grid.Curve, out IntersectionResultArray intersections);
                // Only the first intersection of each edge is used, and the return value of
                // Intersect is ignored. A grid that misses an edge adds no point, so the list
                // holds between zero and four points, one per edge.
                if (intersections?[0] != null)
                {
                    result = true;
                    XYZ intersection = intersections[0].XYZPoint;
                    Point point = revitPointUtils.ViewPlan2Screen(intersection);
                    //将生成的 2D Screen 点做xy偏移以符合设计效果
                    if (lstWorkspaceRectLine[j].Loaction.Equals(WorkspaceRectLineLoaction.Bottom))
                    {
                        point.Y -= FloatingAxisSymbolWPF.WidthAndHeight;
                        point.X -= svgWidthAndHeight;
                    }
                    else if (lstWorkspaceRectLine[j].Loaction.Equals(WorkspaceRectLineLoaction.Right))
                    {
                        point.X -= FloatingAxisSymbolWPF.WidthAndHeight;
                        point.Y -= svgWidthAndHeight;
                    }
                    else if (lstWorkspaceRectLine[j].Loaction.Equals(WorkspaceRectLineLoaction.Top))
                    {
                        // For the top edge the point is already the window's upper-left corner, so
                        // only the horizontal centring is needed.
                        point.X -= svgWidthAndHeight;
                    }
                    else
                    {
                        point.Y -= svgWidthAndHeight;
                    }
                    lstIntersectPosetion.Add(point);
                }
            }
            return result;
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="point"></param>
        /// <param name="num"></param>
        private static void SetWindowLocation(Grid grid, Point point, int num)
        {

            // A window that already shows this grid and slot is only moved. This keeps one window
            // per grid slot across ticks.
            FloatingAxisSymbolWPF svgWindow = lstFloatingAxisSymbol.FirstOrDefault(t => t.Id.Equals($"{grid.Name}_{num}"));
            if (svgWindow != null)
            {
                svgWindow.SetPoint(point);
                return;
            }
            // If no window holds this grid and slot, an idle pooled window is reassigned before a
            // new one is opened. A new window is shown immediately and added to the pool, so it
            // can be found on the next tick.
            FloatingAxisSymbolWPF idleWindow = lstFloatingAxisSymbol.FirstOrDefault(t => string.IsNullOrWhiteSpace(t.Id));
            if (idleWindow != null)
            {
                idleWindow.Set(grid.Name, point, num);
                return;
            }
            svgWindow = new FloatingAxisSymbolWPF(grid.Name, point, num);
            svgWindow.Show();
            lstFloatingAxisSymbol.Add(svgWindow);
        }
    }
}
