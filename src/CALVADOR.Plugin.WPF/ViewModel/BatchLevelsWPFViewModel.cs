using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CALVADOR.Plugin.Common.Revit.Model;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 批量标高：改层高(毫米)或首层标高(米)时其上各标高随之移动；可在最上面加层
    /// </summary>
    public class BatchLevelsWPFViewModel : ViewModelBase
    {
        private readonly object window;
        private bool moving;

        /// <summary>
        /// 确定时的各行；取消时为 null
        /// </summary>
        public List<LevelData> result;

        /// <param name="window">BatchLevelsWPF，确定、取消时关闭</param>
        public BatchLevelsWPFViewModel(List<LevelData> levels, List<string> typeNames, object window)
        {
            this.window = window;
            Levels = new ObservableCollection<LevelData>(levels);
            TypeNames = typeNames;
            levels.ForEach(l => l.PropertyChanged += OnLevelChanged);
            AddCommand = new RelayCommand(AddLevel);
            OkCommand = new RelayCommand(() =>
            {
                result = Levels.ToList();
                Close();
            });
            CancelCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// 各标高，自上而下
        /// </summary>
        public ObservableCollection<LevelData> Levels { get; }

        public List<string> TypeNames { get; }

        public bool IsFloorPlan { get; set; }

        public RelayCommand AddCommand { get; }

        public RelayCommand OkCommand { get; }

        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// 在最上面加一层：ElementId 为 -1，层高取其下一层的层高
        /// </summary>
        public void AddLevel()
        {
            var top = Levels.OrderBy(l => l.Number).Last();
            var height = top.StoreyHeight > 0 ? top.StoreyHeight : Levels.FirstOrDefault(l => l.Number == top.Number - 1)?.StoreyHeight ?? 0;
            moving = true;
            top.StoreyHeight = top.oldStoreyHeight = height;
            moving = false;
            var level = new LevelData
            {
                Number = top.Number + 1,
                ElementId = -1,
                LevelName = "标高 " + (top.Number + 1),
                LevelType = top.LevelType,
                Elevation = top.Elevation + height / 1000,
                StoreyHeight = height,
                oldStoreyHeight = height,
                IsEnable_StoreyHeight = true
            };
            level.oldElevation = level.Elevation;
            level.PropertyChanged += OnLevelChanged;
            Levels.Insert(0, level);
        }

        private void OnLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (moving) return;
            var level = (LevelData)sender;
            var by = e.PropertyName == nameof(LevelData.StoreyHeight)
                ? (level.StoreyHeight - level.oldStoreyHeight) / 1000
                : level.Elevation - level.oldElevation;
            level.oldStoreyHeight = level.StoreyHeight;
            level.oldElevation = level.Elevation;
            moving = true;
            foreach (var above in Levels.Where(l => l.Number > level.Number))
            {
                above.Elevation += by;
                above.oldElevation = above.Elevation;
            }
            moving = false;
        }

        private void Close() => (window as System.Windows.Window)?.Close();
    }
}
