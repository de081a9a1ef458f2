namespace CALVADOR.Plugin.WPF.View
{
    /// <summary>
    /// 置顶的提示框
    /// </summary>
    public partial class PromptBoxWPF
    {
        public PromptBoxWPF(string text, int width)
        {
            InitializeComponent();
            Width = width;
            prompt.Text = text;
        }
    }
}
