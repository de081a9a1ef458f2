/*
 * Lets the user drag a box in the active Revit view and zooms the view onto it, with a modeless
 * window open alongside. Before picking, it reads a cached IsKeepView flag into the view model. In
 * a 3D view, that flag decides whether each pick starts from a fixed top-down camera or from the
 * view's starting camera. A successful pick zooms to the box and saves the flag. If picking
 * throws, the original camera and zoom are restored, unless the view model's Isok flag asks for
 * the pick to start again.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Interop;
using CALVADOR.Plugin.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command, so the orientation changes
    /// below are wrapped in AutoTransaction calls.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LocationPortal : CustomExternalCommand
    {
        protected override string ModuleCode => Author.Author.Authorize.codeGeneral;
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication application = commandData.Application;
            UIDocument uIDocument = application.ActiveUIDocument;
            Document document = uIDocument.Document;
            View view = document.ActiveView;
            uIDocument.RefreshActiveView();
            LocationPortalWPF locationPortalWPF = new LocationPortalWPF();
            LocationPortalViewModel locationPortalViewModel = new LocationPortalViewModel();
            locationPortalWPF.DataContext = locationPortalViewModel;
            // Making Revit's main window the owner keeps the WPF window above Revit.
            IntPtr mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(locationPortalWPF);
            windowInteropHelper.Owner = mainWindowHandle;
            WPFUtil.TopLeftWindow(locationPortalWPF, uIDocument);
            // Show is modeless, so Revit stays interactive for PickBox while the window is open.
            locationPortalWPF.Show();
            Result result = Result.Succeeded;
            try
            {
                WindowStyleHelper windowStyleHelper = new WindowStyleHelper();
                windowStyleHelper.ActivateRevitWindow(false);
                string xmlPath = FileHelper.GetCacheGeneral(locationPortalViewModel.GetType(), "LocationPortalInfoCache");
                List<CacheModel> cacheModels = XmlHelper.LoadWindowSetForXml(xmlPath, "IsKeepView");
                // With no cached entry, IsKeepView keeps the view model's default.
                if (cacheModels.Count > 0)
                {
                    locationPortalViewModel.IsKeepView = Convert.ToBoolean(cacheModels[0].Content);
                }
                UIView uIView = null;
                XYZ eyePosition = new XYZ();
                XYZ upDirection = new XYZ(0.0, 1.0, 0.0);
                XYZ forwardDirection = new XYZ(0.0, 0.0, -1.0);
                List<XYZ> zoomCorners = null;
                // This finds the UIView that displays the active view, which is the view that will
                // be zoomed.
                IList<UIView> openUIViews = uIDocument.GetOpenUIViews();
                foreach (UIView item in openUIViews)
                {
                    if (item.ViewId == document.ActiveView.Id)
                    {
                        uIView = item;
                        break;
                    }
                }
                // These two corners are the zoom captured before picking, used to restore it if
                // picking fails.
                zoomCorners = uIView.GetZoomCorners().ToList();
                // The starting camera is captured only for 3D views; the defaults are never
                // applied to other views.
                Autodesk.Revit.DB.View3D view3D = view as Autodesk.Revit.DB.View3D;
                if (view is Autodesk.Revit.DB.View3D)
                {
                    eyePosition = view3D.GetOrientation().EyePosition;
                    upDirection = view3D.GetOrientation().UpDirection;
                    forwardDirection = view3D.GetOrientation().ForwardDirection;
                }
                // The loop repeats only when the Isok branch below restarts the pick.
                while (true)
                {
                    if (view is Autodesk.Revit.DB.View3D)
                    {
                        if (locationPortalViewModel.IsKeepView)
                        {
                            // Eye at the origin, up +Y and forward -Z gives a fixed top-down
                            // camera.
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(new XYZ(), new XYZ(0.0, 1.0, 0.0), new XYZ(0.0, 0.0, -1.0))));
                        }
                        else
                        {
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(eyePosition, upDirection, forwardDirection)));
                        }
                    }
                    // Fitting the whole model first gives the user the full extent to drag over.
                    uIView.ZoomToFit();
                    try
                    {
                        PickedBox pickedBox = uIDocument.Selection.PickBox(PickBoxStyle.Directional);
                        // The box's Max and Min are passed as the opposite corners of the new zoom
                        // rectangle.
                        uIView.ZoomAndCenterRectangle(pickedBox.Max, pickedBox.Min);
                        uIDocument.RefreshActiveView();
                        XmlHelper.SaveWindowSetToXml(xmlPath, "IsKeepView", true.ToString(), "IsSaveSet", locationPortalViewModel.IsKeepView.ToString());
                        break;
                    }
                    catch
                    {
                        // When Isok is set, it is cleared and the loop reapplies the orientation
                        // and fit before picking again.
                        if (locationPortalViewModel.Isok)
                        {
                            locationPortalViewModel.Isok = false;
                            continue;
                        }
                        if (view is Autodesk.Revit.DB.View3D)
                        {
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(eyePosition, upDirection, forwardDirection)));
                        }
                        // This puts back the zoom captured before the loop.
                        uIView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
                        XmlHelper.SaveWindowSetToXml(xmlPath, "IsKeepView", true.ToString(), "IsSaveSet", locationPortalViewModel.IsKeepView.ToString());
                        locationPortalWPF.Close();
                        // A failed or cancelled pick still returns Succeeded after restoring the
                        // view.
                        return Result.Succeeded;
                    }
                }
            }
            catch (Exception ex)
            {
                // Other errors are logged, the message goes back to Revit, and the window is
                // closed below.
                ErrorLog.WritingErrorLog(ex);
                message = ex.Message;
                result = Result.Failed;
            }
            locationPortalWPF.Close();
            return result;
        }
    }
}
