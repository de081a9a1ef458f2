using CALVADOR.Plugin.Common.WPF;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 地点入口：保持视图选项与重新框选
    /// </summary>
    public class LocationPortalViewModel : ViewModelBase
    {
        private bool isKeepView;

        public LocationPortalViewModel()
        {
            RepickCommand = new RelayCommand(Repick);
        }

        public bool IsKeepView
        {
            get => isKeepView;
            set => Set(ref isKeepView, value);
        }

        /// <summary>
        /// 要求重新框选：命令中断的框选不结束命令，而是重新开始
        /// </summary>
        public bool Isok { get; set; }

        public RelayCommand RepickCommand { get; }

        private void Repick()
        {
            Isok = true;
            new WindowStyleHelper().ActivateRevitWindow(true);
        }
    }
}
