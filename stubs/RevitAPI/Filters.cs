// Stand-in for Autodesk's RevitAPI.dll (not Revit): view filters and their visibility in a view.
// A filter is <ParameterFilterElement id="30" name="Fire walls"/>; a view lists the filters applied
// to it, in order, as <filter id="30" visible="false"/> children of its tag.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ParameterFilterElement : Element
    {
        protected ParameterFilterElement() { }
    }

    public partial class View
    {
        private readonly List<KeyValuePair<int, bool>> filters = new List<KeyValuePair<int, bool>>();

        public ICollection<ElementId> GetFilters() => filters.Select(f => new ElementId(f.Key)).ToList();

        public bool GetFilterVisibility(ElementId filterElementId)
        {
            var i = filters.FindIndex(f => f.Key == filterElementId.IntegerValue);
            if (i < 0) throw new ArgumentException($"The filter {filterElementId} is not applied to the view.");
            return filters[i].Value;
        }

        /// <summary>Sets the filter's visibility in the view, applying the filter first when it is not.</summary>
        public void SetFilterVisibility(ElementId filterElementId, bool visibility)
        {
            if (!(Document.GetElement(filterElementId) is ParameterFilterElement))
                throw new ArgumentException($"{filterElementId} is not associated with a filter element.");
            Changing();
            var entry = new KeyValuePair<int, bool>(filterElementId.IntegerValue, visibility);
            var i = filters.FindIndex(f => f.Key == entry.Key);
            if (i < 0) filters.Add(entry);
            else filters[i] = entry;
        }

        private void ReadFilters(XElement x)
        {
            filters.Clear();
            foreach (var f in x.Elements("filter"))
                filters.Add(new KeyValuePair<int, bool>((int)f.Attribute("id"), (bool?)f.Attribute("visible") ?? true));
        }

        private void WriteFilters(XElement x)
        {
            foreach (var f in filters) x.Add(new XElement("filter", new XAttribute("id", f.Key), new XAttribute("visible", f.Value)));
        }
    }
}
