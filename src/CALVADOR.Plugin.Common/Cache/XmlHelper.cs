using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CALVADOR.Plugin.Common.Cache
{
    public class CacheModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// 窗口设置缓存：一个 XML 文件中按组保存的条目
    /// </summary>
    public static class XmlHelper
    {
        public const string CachePath = "Cache";

        /// <summary>
        /// 保存一条设置；组、编号和名称相同的条目改为新内容
        /// </summary>
        public static void SaveWindowSetToXml(string path, string group, string id, string name, string content)
        {
            var doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Settings"));
            var item = doc.Root.Elements("Item").FirstOrDefault(x =>
                (string)x.Attribute("Group") == group && (string)x.Attribute("Id") == id && (string)x.Attribute("Name") == name);
            if (item == null)
            {
                item = new XElement("Item", new XAttribute("Group", group), new XAttribute("Id", id), new XAttribute("Name", name));
                doc.Root.Add(item);
            }
            item.SetAttributeValue("Content", content ?? "");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            doc.Save(path);
        }

        /// <summary>
        /// 读取一组设置，按写入顺序；文件不存在时为空
        /// </summary>
        public static List<CacheModel> LoadWindowSetForXml(string path, string group)
        {
            if (!File.Exists(path)) return new List<CacheModel>();
            return XDocument.Load(path).Root.Elements("Item")
                .Where(x => (string)x.Attribute("Group") == group)
                .Select(x => new CacheModel
                {
                    Id = (string)x.Attribute("Id"),
                    Name = (string)x.Attribute("Name"),
                    Content = (string)x.Attribute("Content")
                }).ToList();
        }
    }
}
