namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 楼板颜色：按下的按钮（按标高上色或恢复），随后关闭窗口
    /// </summary>
    public class AlterFloorColourWPFViewModel : ViewModelBase
    {
        public AlterFloorColourWPFViewModel()
        {
            AlterCommand = new RelayCommand(window =>
            {
                IsAlter = true;
                Close(window);
            });
            RestoreCommand = new RelayCommand(window =>
            {
                IsRestore = true;
                Close(window);
            });
        }

        public bool IsAlter { get; private set; }

        public bool IsRestore { get; private set; }

        public RelayCommand AlterCommand { get; }

        public RelayCommand RestoreCommand { get; }

        private static void Close(object window) => (window as System.Windows.Window)?.Close();
    }
}
