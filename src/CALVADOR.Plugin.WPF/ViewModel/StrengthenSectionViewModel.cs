using System.Collections.ObjectModel;
using CALVADOR.Plugin.WPF.View;

namespace CALVADOR.Plugin.WPF.ViewModel
{
    /// <summary>
    /// 加强剖面的一个选项（视图样板、详细程度、视点类型）
    /// </summary>
    public class StrengthenSectionData
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// 加强剖面：下一个绘制的剖面所用的设置
    /// </summary>
    public class StrengthenSectionViewModel : ViewModelBase
    {
        private ObservableCollection<StrengthenSectionData> viewCollection = new ObservableCollection<StrengthenSectionData>();
        private StrengthenSectionData viewCollectionItem;
        private int viewCollectionIndex, levelOfDetailItem, visionStypeItem;
        private string offsetValue;

        public StrengthenSectionWPF window;

        public ObservableCollection<StrengthenSectionData> ViewCollection { get => viewCollection; set => Set(ref viewCollection, value); }

        public StrengthenSectionData ViewCollectionItem { get => viewCollectionItem; set => Set(ref viewCollectionItem, value); }

        public int ViewCollectionIndex { get => viewCollectionIndex; set => Set(ref viewCollectionIndex, value); }

        public ObservableCollection<StrengthenSectionData> LevelOfDetail { get; } = new ObservableCollection<StrengthenSectionData>();

        public int LevelOfDetailItem { get => levelOfDetailItem; set => Set(ref levelOfDetailItem, value); }

        public ObservableCollection<StrengthenSectionData> VisionStype { get; } = new ObservableCollection<StrengthenSectionData>();

        public int VisionStypeItem { get => visionStypeItem; set => Set(ref visionStypeItem, value); }

        /// <summary>
        /// 远剪裁偏移（mm）
        /// </summary>
        public string OffsetValue { get => offsetValue; set => Set(ref offsetValue, value); }
    }
}
