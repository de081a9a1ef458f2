namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 楼板颜色窗口：按标高上色或恢复
    /// </summary>
    public partial class AlterFloorColourWPF
    {
        public AlterFloorColourWPF()
        {
            InitializeComponent();
        }
    }
}
