namespace CALVADOR.Plugin.WPF.View.FamilyProperty
{
    /// <summary>
    /// 族属性窗口：族名、类型名和类型参数表
    /// </summary>
    public partial class PropertyIndexWPF
    {
        public PropertyIndexWPF()
        {
            InitializeComponent();
        }
    }
}
