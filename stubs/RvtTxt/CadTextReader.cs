// Stand-in for the CAD text reader behind RvtTxt (not that library): reads the TEXT and MTEXT
// entities of the ENTITIES section of an ASCII DXF file — value, insertion point, layer.
// Points are given in millimetres, after the drawing's units ($INSUNITS; none given = mm).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace RvtTxt
{
    /// <summary>
    /// CAD 中的一个文字：内容、图层、插入点（毫米）
    /// </summary>
    public class CadText
    {
        public string Value { get; internal set; } = "";

        public string Layer { get; internal set; } = "";

        public double X { get; internal set; }

        public double Y { get; internal set; }

        public double Z { get; internal set; }
    }

    public static class CadTextReader
    {
        /// <summary>
        /// 读取 DXF 文件中模型的全部文字
        /// </summary>
        public static List<CadText> Read(string path)
        {
            var lines = File.ReadAllLines(path);
            var texts = new List<CadText>();
            var scale = 1.0;
            var inEntities = false;
            CadText text = null;
            for (var i = 0; i + 1 < lines.Length; i += 2)
            {
                var code = lines[i].Trim();
                var value = lines[i + 1].Trim();
                if (code == "9" && value == "$INSUNITS" && i + 3 < lines.Length)
                    scale = Millimetres(lines[i + 3].Trim());
                if (code == "2" && (value == "ENTITIES" || value == "BLOCKS")) inEntities = value == "ENTITIES";
                if (code == "0")
                {
                    text = inEntities && (value == "TEXT" || value == "MTEXT") ? new CadText() : null;
                    if (text != null) texts.Add(text);
                    continue;
                }
                if (text == null) continue;
                switch (code)
                {
                    case "1":
                    case "3":
                        text.Value += value.Replace("\\P", "\n");
                        break;
                    case "8":
                        text.Layer = value;
                        break;
                    case "10":
                        text.X = Number(value) * scale;
                        break;
                    case "20":
                        text.Y = Number(value) * scale;
                        break;
                    case "30":
                        text.Z = Number(value) * scale;
                        break;
                }
            }
            return texts;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// 图形单位（$INSUNITS：1 英寸、2 英尺、5 厘米、6 米）折合的毫米数
        /// </summary>
        private static double Millimetres(string units) =>
            units == "1" ? 25.4 : units == "2" ? 304.8 : units == "5" ? 10 : units == "6" ? 1000 : 1;
    }
}
