using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace CALVADOR.Plugin.Common.Revit.Widgets
{
    public static class FilterExtension
    {
        /// <summary>
        /// 文档中某一类的全部元素
        /// </summary>
        public static List<T> TCollector<T>(this Document doc) where T : Element =>
            new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
    }
}
