using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Media;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Contracts;
using CALVADOR.Plugin.WPF.EventHandler;
using CALVADOR.Plugin.WPF.View;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 元素上色的设置；保存的名称与命令的快速上色读取的相同
    /// </summary>
    public class ElementColoringWPFViewModel : ViewModelBase
    {
        public const string WhiteColor = "#FFFFFF";

        public static int waysOfColoring;

        public static int elementLocation;

        /// <summary>
        /// 自定义颜色 "r-g-b"
        /// </summary>
        public static string colorstr = "";

        /// <summary>
        /// 预设颜色 1 至 6（7 为自定义颜色）
        /// </summary>
        private static readonly byte[,] Presets = { { 255, 0, 0 }, { 255, 128, 0 }, { 128, 128, 255 }, { 0, 128, 128 }, { 255, 128, 192 }, { 0, 128, 255 } };

        private readonly ElementColoringEventHandler handler;
        private int chooseColor;
        private Brush buttonBackGroundColor;

        public ElementColoringWPF window;

        public ElementColoringWPFViewModel(ElementColoringEventHandler handler)
        {
            this.handler = handler;
            ApplyCommand = new RelayCommand(Apply);
            PickColorCommand = new RelayCommand(PickColor);
        }

        /// <summary>
        /// 0 不上色，1 至 6 预设颜色，7 自定义颜色
        /// </summary>
        public int ChooseColor
        {
            get => chooseColor;
            set => Set(ref chooseColor, value);
        }

        /// <summary>
        /// 透明度 0 至 100
        /// </summary>
        public string OpaqueText { get; set; } = "0";

        public bool IsLucency { get; set; }

        public int ContentColor { get; set; }

        public int Contentlocation { get; set; }

        /// <summary>
        /// 1 上色，2 还原
        /// </summary>
        public int ReductionColoring { get; set; } = 1;

        public bool IsReduction
        {
            get => ReductionColoring == 2;
            set => ReductionColoring = value ? 2 : 1;
        }

        public Autodesk.Revit.DB.Color ElementColor { get; set; }

        public Brush ButtonBackGroundColor
        {
            get => buttonBackGroundColor;
            set => Set(ref buttonBackGroundColor, value);
        }

        public RelayCommand ApplyCommand { get; }

        public RelayCommand PickColorCommand { get; }

        /// <summary>
        /// 所选颜色；不上色时为 null
        /// </summary>
        public Autodesk.Revit.DB.Color GetColor() =>
            ChooseColor == 7 ? ElementColor
            : ChooseColor >= 1 && ChooseColor <= 6 ? new Autodesk.Revit.DB.Color(Presets[ChooseColor - 1, 0], Presets[ChooseColor - 1, 1], Presets[ChooseColor - 1, 2])
            : null;

        /// <summary>
        /// 保存设置，再在 Revit 中给选中的构件上色（或还原）
        /// </summary>
        public void Apply()
        {
            Save();
            handler.Raise((app, _) => handler.Coloring());
        }

        /// <summary>
        /// 保存到元素上色命令读取的组与名称下
        /// </summary>
        public void Save()
        {
            var color = ElementColor;
            waysOfColoring = ContentColor;
            elementLocation = Contentlocation;
            colorstr = color == null ? "" : $"{color.Red}-{color.Green}-{color.Blue}";
            var values = new Dictionary<string, object>
            {
                { nameof(ChooseColor), ChooseColor },
                { nameof(OpaqueText), OpaqueText },
                { nameof(ContentColor), ContentColor },
                { nameof(Contentlocation), Contentlocation },
                { nameof(ReductionColoring), ReductionColoring },
                { ConfigStr.COLORING, waysOfColoring },
                { ConfigStr.Location, elementLocation },
                { ConfigStr.COLOR, colorstr },
                { nameof(ButtonBackGroundColor), color == null ? WhiteColor : $"#{color.Red:X2}{color.Green:X2}{color.Blue:X2}" },
                { nameof(IsLucency), IsLucency },
            };
            var path = FileHelper.GetFilePath(XmlHelper.CachePath, PluginType.General);
            foreach (var value in values)
            {
                XmlHelper.SaveWindowSetToXml(path, Authorize.codeGeneral, value.Key, value.Key, Convert.ToString(value.Value));
            }
        }

        private void PickColor()
        {
            using (var dialog = new ColorDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK) return;
                var c = dialog.Color;
                ElementColor = new Autodesk.Revit.DB.Color(c.R, c.G, c.B);
                ButtonBackGroundColor = new SolidColorBrush(System.Windows.Media.Color.FromRgb(c.R, c.G, c.B));
                ChooseColor = 7;
            }
        }
    }
}
