using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 选项卡：名称和是否显示
    /// </summary>
    public class TablterData
    {
        public string Name { get; set; }

        public bool IsCheck { get; set; }
    }

    /// <summary>
    /// 说明文档：勾选要显示的选项卡
    /// </summary>
    public class TabControlWPFViewModel : ViewModelBase
    {
        public Window window;

        public List<TablterData> TabList { get; set; } = new List<TablterData>();

        public bool IsConfirm { get; private set; }

        /// <summary>
        /// 确定时未勾选的选项卡名称
        /// </summary>
        public List<string> tabListto { get; private set; } = new List<string>();

        public ICommand ConfirmCommand => new RelayCommand(() =>
        {
            Confirm();
            Close();
        });

        public ICommand CancelCommand => new RelayCommand(Close);

        public void Confirm()
        {
            tabListto = TabList.Where(t => !t.IsCheck).Select(t => t.Name).ToList();
            IsConfirm = true;
        }

        private void Close() => window?.Close();
    }
}
