namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 坑高窗口：绝对标高与增量
    /// </summary>
    public partial class TextNoteToOffsetWPF
    {
        public TextNoteToOffsetWPF()
        {
            InitializeComponent();
        }
    }
}
