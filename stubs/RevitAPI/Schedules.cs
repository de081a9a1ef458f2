// Stand-in for Autodesk's RevitAPI.dll (not Revit): schedules and their fields. A schedule lists
// the elements of its category; its fields are parameters of those elements, by built-in
// parameter or by name:
//   <ViewSchedule id="50" name="Wall Schedule" of="OST_Walls">
//     <field name="Length"/><field bip="ALL_MODEL_INSTANCE_COMMENTS" name="Comments"/>
//   </ViewSchedule>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ViewSchedule : View
    {
        protected ViewSchedule()
        {
            Definition = new ScheduleDefinition(this);
        }

        public ScheduleDefinition Definition { get; }

        internal override void Read(XElement x)
        {
            base.Read(x);
            Definition.Read(x);
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            Definition.Write(x);
        }
    }

    public class ScheduleDefinition
    {
        private readonly ViewSchedule schedule;
        private readonly List<ScheduleField> fields = new List<ScheduleField>();
        private BuiltInCategory category = BuiltInCategory.INVALID;
        private int nextId;

        internal ScheduleDefinition(ViewSchedule schedule) { this.schedule = schedule; }

        public ElementId CategoryId => new ElementId(category);

        /// <summary>The parameters of the category's elements; Comments for every model category, as in Revit.</summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var doc = schedule.Document;
            var list = new FilteredElementCollector(doc).OfCategory(category).WhereElementIsNotElementType()
                .SelectMany(e => e.parameters).Select(p => new SchedulableField(p.Id, p.Definition.Name)).ToList();
            if (Category.GetCategory(doc, category)?.CategoryType == CategoryType.Model)
                list.Add(new SchedulableField(new ElementId(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), "Comments"));
            return list.Distinct().ToList();
        }

        public IList<ScheduleFieldId> GetFieldOrder() => fields.Select(f => f.FieldId).ToList();
        public int GetFieldCount() => fields.Count;
        public ScheduleField GetField(ScheduleFieldId id) => fields.First(f => f.FieldId.IntegerValue == id.IntegerValue);

        public ScheduleField AddField(SchedulableField schedulableField)
        {
            if (fields.Any(f => f.GetSchedulableField() == schedulableField) || !GetSchedulableFields().Contains(schedulableField))
                throw new ArgumentException("The field is already in the schedule or cannot be scheduled.");
            schedule.Changing();
            var field = new ScheduleField(new ScheduleFieldId(nextId++), schedulableField);
            fields.Add(field);
            return field;
        }

        public void RemoveField(int index)
        {
            schedule.Changing();
            fields.RemoveAt(index);
        }

        internal void Read(XElement x)
        {
            var of = (string)x.Attribute("of");
            if (of != null) category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), of);
            fields.Clear();
            foreach (var f in x.Elements("field"))
            {
                var bip = (string)f.Attribute("bip");
                var id = bip == null ? ElementId.InvalidElementId : new ElementId((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), bip));
                fields.Add(new ScheduleField(new ScheduleFieldId(nextId++), new SchedulableField(id, (string)f.Attribute("name"))));
            }
        }

        internal void Write(XElement x)
        {
            if (category != BuiltInCategory.INVALID) x.SetAttributeValue("of", category);
            foreach (var f in fields.Select(f => f.GetSchedulableField()))
                x.Add(new XElement("field", new XAttribute("name", f.Name),
                    f.ParameterId == ElementId.InvalidElementId ? null : new XAttribute("bip", (BuiltInParameter)f.ParameterId.IntegerValue)));
        }
    }

    public class SchedulableField
    {
        internal SchedulableField(ElementId parameterId, string name)
        {
            ParameterId = parameterId;
            Name = name;
        }

        public ElementId ParameterId { get; }
        internal string Name { get; }

        /// <summary>The integer value of the field: its parameter's id.</summary>
        public override int GetHashCode() => ParameterId.IntegerValue;
        public override bool Equals(object obj) => obj is SchedulableField f && f.ParameterId == ParameterId && f.Name == Name;
        public static bool operator ==(SchedulableField a, SchedulableField b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(SchedulableField a, SchedulableField b) => !(a == b);
    }

    public class ScheduleFieldId
    {
        internal ScheduleFieldId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
    }

    public class ScheduleField
    {
        internal ScheduleField(ScheduleFieldId id, SchedulableField field)
        {
            FieldId = id;
            Field = field;
        }

        public ScheduleFieldId FieldId { get; }
        internal SchedulableField Field { get; }
        public string ColumnHeading => Field.Name;
        public SchedulableField GetSchedulableField() => Field;
    }
}
