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
            IntPtr mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(locationPortalWPF);
            windowInteropHelper.Owner = mainWindowHandle;
            WPFUtil.TopLeftWindow(locationPortalWPF, uIDocument);
            locationPortalWPF.Show();
            Result result = Result.Succeeded;
            try
            {
                WindowStyleHelper windowStyleHelper = new WindowStyleHelper();
                windowStyleHelper.ActivateRevitWindow(false);
                string xmlPath = FileHelper.GetCacheGeneral(locationPortalViewModel.GetType(), "LocationPortalInfoCache");
                List<CacheModel> cacheModels = XmlHelper.LoadWindowSetForXml(xmlPath, "IsKeepView");
                bool flag = cacheModels.Count > 0;
                if (flag)
                {
                    locationPortalViewModel.IsKeepView = Convert.ToBoolean(cacheModels[0].Content);
                }
                UIView uIView = null;
                XYZ xYZ = new XYZ();
                XYZ xYZ2 = new XYZ(0.0, 1.0, 0.0);
                XYZ xYZ3 = new XYZ(0.0, 0.0, -1.0);
                List<XYZ> list = null;
                IList<UIView> openUIViews = uIDocument.GetOpenUIViews();
                foreach (UIView item in openUIViews)
                {
                    bool flag3 = item.ViewId == document.ActiveView.Id;
                    if (flag3)
                    {
                        uIView = item;
                        break;
                    }
                }
                list = uIView.GetZoomCorners().ToList();
                Autodesk.Revit.DB.View3D view3D = view as Autodesk.Revit.DB.View3D;
                bool flag2 = view is Autodesk.Revit.DB.View3D;
                if (flag2)
                {
                    xYZ = view3D.GetOrientation().EyePosition;
                    xYZ2 = view3D.GetOrientation().UpDirection;
                    xYZ3 = view3D.GetOrientation().ForwardDirection;
                }
                while (true)
                {
                    bool flag4 = view is Autodesk.Revit.DB.View3D;
                    if (flag4)
                    {
                        bool isKeepView = locationPortalViewModel.IsKeepView;
                        if (isKeepView)
                        {
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(new XYZ(), new XYZ(0.0, 1.0, 0.0), new XYZ(0.0, 0.0, -1.0))));
                        }
                        else
                        {
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(xYZ, xYZ2, xYZ3)));
                        }
                    }
                    uIView.ZoomToFit();
                    try
                    {
                        PickedBox pickedBox = uIDocument.Selection.PickBox(PickBoxStyle.Directional);
                        uIView.ZoomAndCenterRectangle(pickedBox.Max, pickedBox.Min);
                        uIDocument.RefreshActiveView();
                        bool isKeepView = locationPortalViewModel.IsKeepView;
                        XmlHelper.SaveWindowSetToXml(xmlPath, "IsKeepView", true.ToString(), "IsSaveSet", isKeepView.ToString());
                        break;
                    }
                    catch
                    {
                        bool isok = locationPortalViewModel.Isok;
                        if (isok)
                        {
                            locationPortalViewModel.Isok = false;
                            continue;
                        }
                        bool flag5 = view is Autodesk.Revit.DB.View3D;
                        if (flag5)
                        {
                            document.AutoTransaction(() => view3D.SetOrientation(new ViewOrientation3D(xYZ, xYZ2, xYZ3)));
                        }
                        uIView.ZoomAndCenterRectangle(list[0], list[1]);
                        bool isKeepView = locationPortalViewModel.IsKeepView;
                        XmlHelper.SaveWindowSetToXml(xmlPath, "IsKeepView", true.ToString(), "IsSaveSet", isKeepView.ToString());
                        locationPortalWPF.Close();
                        return Result.Succeeded;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
                message = ex.Message;
                result = Result.Failed;
            }
            locationPortalWPF.Close();
            return result;
        }
    }
}
