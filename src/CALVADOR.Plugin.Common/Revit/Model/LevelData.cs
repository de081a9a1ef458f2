using System.ComponentModel;

namespace CALVADOR.Plugin.Common.Revit.Model
{
    /// <summary>
    /// 标高表的一行：标高(米)、层高(毫米)；新建的标高 ElementId 为 -1
    /// </summary>
    public class LevelData : INotifyPropertyChanged
    {
        private double elevation;
        private double storeyHeight;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Number { get; set; }

        public int ElementId { get; set; }

        public string LevelName { get; set; }

        public string LevelType { get; set; }

        public double Elevation
        {
            get => elevation;
            set { elevation = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Elevation))); }
        }

        public double oldElevation { get; set; }

        public double StoreyHeight
        {
            get => storeyHeight;
            set { storeyHeight = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StoreyHeight))); }
        }

        public double oldStoreyHeight { get; set; }

        public bool IsEnable_Elevation { get; set; }

        public bool IsEnable_StoreyHeight { get; set; }
    }
}
