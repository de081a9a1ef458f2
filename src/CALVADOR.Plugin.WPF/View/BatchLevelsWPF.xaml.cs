namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 批量标高窗口：标高表、标高类型、是否创建楼层平面
    /// </summary>
    public partial class BatchLevelsWPF
    {
        public BatchLevelsWPF()
        {
            InitializeComponent();
        }
    }
}
