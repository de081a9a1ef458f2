/*
 * Saves the settings of the CAD text conversion dialog to an XML file for the General plugin,
 * writing one entry for each of four view-model values.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit;
using CALVADOR.Plugin.Common.Revit.CAD;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Common.WPF;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.ViewModel;
using RvtTxt;
using CALVADOR.Plugin.WPF.View;
using System.Windows;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// CAD文字转换
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public partial class CADTextConversion : CustomExternalCommand
    {
        #region 缓存

        /// <summary>
        /// 保存窗口配置
        /// </summary>
        /// <param name="viewModel"></param>
        public void SaveXml(CADTextConversionWPFViewModel viewModel)
        {
            //生成的窗口配置文件名称
            var fileName = FileHelper.GetFilePath(nameof(CADTextConversion), PluginType.General);
            // All four writes share the same file, config section and parameter name; only the key
            // differs, so each setting lands in its own slot.
            XmlHelper.SaveWindowSetToXml(fileName, Notification.Config, Notification.ParamName, Notification.Param, viewModel.Param);
            // The IsSingle flag is stored as "True" or "False" under the SampleType key, not under
            // a key named after the flag.
            XmlHelper.SaveWindowSetToXml(fileName, Notification.Config, Notification.ParamName, Notification.SampleType, viewModel.IsSingle.ToString());
            XmlHelper.SaveWindowSetToXml(fileName, Notification.Config, Notification.ParamName, Notification.IsSameType, viewModel.IsSameType.ToString());
            // The two boolean flags are also written as "True" or "False" text.
            XmlHelper.SaveWindowSetToXml(fileName, Notification.Config, Notification.ParamName, Notification.IsSameFamily, viewModel.IsSameFamily.ToString());
        }

        #endregion
    }
}
