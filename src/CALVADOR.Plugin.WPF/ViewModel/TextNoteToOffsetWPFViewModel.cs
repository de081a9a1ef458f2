using System.Collections.Generic;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 坑高：绝对标高(米)与增量(毫米)；确定时两段都是数才填 result 并保存
    /// </summary>
    public class TextNoteToOffsetWPFViewModel : ViewModelBase
    {
        /// <summary>
        /// 键为 绝对标高、增量；取消时为 null
        /// </summary>
        public Dictionary<string, double> result;

        public TextNoteToOffsetWPFViewModel()
        {
            OkCommand = new RelayCommand(window =>
            {
                if (Confirm()) Close(window);
                else Tell();
            });
            CancelCommand = new RelayCommand(Close);
        }

        public string AbsoluteElevation { get; set; }

        public string Increment { get; set; }

        public RelayCommand OkCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// 两段文字都是数时填 result，并按序保存到命令读取的文件和组；否则返回 false
        /// </summary>
        public bool Confirm()
        {
            if (!double.TryParse(AbsoluteElevation, out var absolute) || !double.TryParse(Increment, out var increment)) return false;
            result = new Dictionary<string, double> { { "绝对标高", absolute }, { "增量", increment } };
            var path = FileHelper.GetFilePath<TextNoteToOffsetWPFViewModel>(
                "Settings",
                new[] { "CALVADOR.Plugin.Common.dll", "CALVADOR.Plugin.Common.pdb", "CALVADOR.Plugin.Common.xml" },
                "TextNoteToOffset"
            );
            XmlHelper.SaveWindowSetToXml(path, nameof(TextNoteToOffsetWPFViewModel), "0", nameof(AbsoluteElevation), AbsoluteElevation);
            XmlHelper.SaveWindowSetToXml(path, nameof(TextNoteToOffsetWPFViewModel), "1", nameof(Increment), Increment);
            return true;
        }

        private static void Tell() => System.Windows.MessageBox.Show("请输入数字", "提示");

        private static void Close(object window) => (window as System.Windows.Window)?.Close();
    }
}
