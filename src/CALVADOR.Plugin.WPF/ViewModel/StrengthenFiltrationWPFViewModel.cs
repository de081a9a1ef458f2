using System.Collections.Generic;
using System.Windows;
using CALVADOR.Plugin.Common.Extend;
using CALVADOR.Plugin.Common.Helper;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 加强过滤：按哪个参数、在什么范围内（全部 / 同类别 / 同类型）选择同值元素
    /// </summary>
    public class StrengthenFiltrationWPFViewModel : ViewModelBase
    {
        public const string CacheKey = "StrengthenFiltration";

        public Window window;

        public bool isok;

        // 元素的类别和类型名：字段，不随选择缓存
        public string CategoryName;

        public string SymbolName;

        public StrengthenFiltrationWPFViewModel()
        {
            OkCommand = new RelayCommand(() =>
            {
                Confirm();
                window.Close();
            });
        }

        public string SelCheckBox { get; set; } = "";

        public List<string> StringArr { get; set; }

        public bool IsAll { get; set; }

        public bool IsCategory { get; set; } = true;

        public bool IsSymbol { get; set; }

        public string CategoryText => "同类别：" + CategoryName;

        public string SymbolText => "同类型：" + SymbolName;

        public RelayCommand OkCommand { get; }

        /// <summary>
        /// 确定：记下选择，供下次恢复
        /// </summary>
        public void Confirm()
        {
            isok = true;
            ExtendCache.SaveCache(this, PluginType.General, CacheKey);
        }
    }
}
