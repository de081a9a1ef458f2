using System.Windows;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// CAD文字转换设置：文字类型名，转换样本 / 同图层 / 全部文字
    /// </summary>
    public class CADTextConversionWPFViewModel : ViewModelBase
    {
        public Window window;

        public CADTextConversionWPFViewModel()
        {
            ConfirmCommand = new RelayCommand(() =>
            {
                IsConfirm = true;
                Close();
            });
        }

        public string Param { get; set; } = "";

        public bool IsSingle { get; set; } = true;

        public bool IsSameType { get; set; }

        public bool IsSameFamily { get; set; }

        public bool IsConfirm { get; private set; }

        public RelayCommand ConfirmCommand { get; }

        private void Close() => window?.Close();
    }
}
