using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace CALVADOR.Plugin.Common.Revit.Widgets
{
    public static class SelectionFilterHelper
    {
        /// <summary>
        /// 只允许选择满足条件的元素
        /// </summary>
        public static ISelectionFilter GetSelectionFilter(Document doc, Func<Element, bool> predicate) => new PredicateFilter(predicate);

        private class PredicateFilter : ISelectionFilter
        {
            private readonly Func<Element, bool> predicate;

            public PredicateFilter(Func<Element, bool> predicate)
            {
                this.predicate = predicate;
            }

            public bool AllowElement(Element elem) => predicate(elem);

            public bool AllowReference(Reference reference, XYZ position) => true;
        }
    }
}
