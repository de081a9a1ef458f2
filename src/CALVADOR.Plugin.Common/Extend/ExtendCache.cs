using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using CALVADOR.Plugin.Common.Cache;
using CALVADOR.Plugin.Common.Helper;

namespace CALVADOR.Plugin.Common.Extend
{
    /// <summary>
    /// 视图模型设置的缓存：可读写、非集合的公共属性
    /// </summary>
    public static class ExtendCache
    {
        public static void SettingCache(object viewModel, PluginType pluginType, string key)
        {
            var items = XmlHelper.LoadWindowSetForXml(FileHelper.GetFilePath(key, pluginType), key);
            foreach (var property in CachedProperties(viewModel))
            {
                var item = items.FirstOrDefault(i => i.Name == property.Name);
                if (item == null) continue;
                try
                {
                    property.SetValue(viewModel, FromText(property.PropertyType, item.Content));
                }
                catch (Exception)
                {
                    // 与当前类型不符的旧值不恢复
                }
            }
        }

        public static void SaveCache(object viewModel, PluginType pluginType, string key)
        {
            var path = FileHelper.GetFilePath(key, pluginType);
            foreach (var property in CachedProperties(viewModel))
            {
                string text;
                try
                {
                    text = ToText(property.PropertyType, property.GetValue(viewModel));
                }
                catch (Exception)
                {
                    continue;
                }
                XmlHelper.SaveWindowSetToXml(path, key, key, property.Name, text);
            }
        }

        /// <summary>
        /// 名称为 name 的条目内容，没有时为空串
        /// </summary>
        public static string ContentValue(List<CacheModel> list, string name) =>
            list.FirstOrDefault(c => c.Name == name)?.Content ?? "";

        private static IEnumerable<PropertyInfo> CachedProperties(object viewModel)
        {
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                bool cached;
                try
                {
                    cached = property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 &&
                             (property.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(property.PropertyType));
                }
                catch (Exception)
                {
                    // 类型所在程序集不可用（如 WPF 控件）
                    cached = false;
                }
                if (cached) yield return property;
            }
        }

        private static string ToText(Type type, object value)
        {
            if (value == null) return null;
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
                return converter.ConvertToInvariantString(value);
            using (var writer = new StringWriter())
            {
                new XmlSerializer(type).Serialize(writer, value);
                return writer.ToString();
            }
        }

        private static object FromText(Type type, string text)
        {
            if (string.IsNullOrEmpty(text)) return type == typeof(string) ? text : throw new FormatException();
            var converter = TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)) && converter.CanConvertTo(typeof(string)))
                return converter.ConvertFromInvariantString(text);
            using (var reader = new StringReader(text))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
