using Point = System.Drawing.Point;

namespace CALVADOR.Plugin.WPF.View.FloatingAxisSymbol
{
    /// <summary>
    /// 浮在视图边上的轴号；Id 为“轴号_序号”，空闲时为空
    /// </summary>
    public partial class FloatingAxisSymbolWPF
    {
        /// <summary>
        /// 窗口边长（像素）
        /// </summary>
        public const int WidthAndHeight = 30;

        public FloatingAxisSymbolWPF(string name, Point point, int num)
        {
            InitializeComponent();
            Set(name, point, num);
        }

        public string Id { get; private set; } = "";

        public string GridName { get; private set; } = "";

        /// <summary>
        /// 用于某根轴线的某一端，并显示在 point 处
        /// </summary>
        public void Set(string name, Point point, int num)
        {
            Id = $"{name}_{num}";
            GridName = name;
            label.Text = name;
            SetPoint(point);
            Show();
        }

        public void SetPoint(Point point)
        {
            Left = point.X;
            Top = point.Y;
        }

        /// <summary>
        /// 隐藏并空出，留待复用
        /// </summary>
        public void Reset()
        {
            Id = "";
            GridName = "";
            Hide();
        }
    }
}
