// Stand-in for Autodesk's RevitAPI.dll (not Revit): model groups, Document.Create.NewGroup, and a
// transaction's failure handling options. A group keeps its members in the model file:
// <Group id="40" type="39" level="5" members="20,30"><point xyz=".."/></Group>. The stand-in posts
// no failures, so a transaction's preprocessor has nothing to handle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public Autodesk.Revit.Creation.Document Create => new Autodesk.Revit.Creation.Document(this);
    }

    public partial class GroupType : ElementType
    {
        protected GroupType() { }
    }

    public partial class Group : Element
    {
        internal List<ElementId> members = new List<ElementId>();

        protected Group()
        {
            Bind(BuiltInParameter.GROUP_OFFSET_FROM_LEVEL, "Origin Level Offset", StorageType.Double, () => Offset,
                v => MoveBy(new XYZ(0, 0, (double)v - Offset)));
        }

        private double Offset => ((LocationPoint)Location).Point.Z - ((Document.GetElement(LevelId) as Level)?.Elevation ?? 0);

        public GroupType GroupType => Document?.GetElement(typeId) as GroupType;

        /// <summary>A group is called by its type's name.</summary>
        public override string Name
        {
            get => GroupType?.Name ?? base.Name;
            set => base.Name = value;
        }

        public ICollection<ElementId> UngroupMembers()
        {
            Document.Delete(Id);
            return members.ToList();
        }

        internal override void Moved(XYZ by)
        {
            foreach (var id in members) Document.GetElement(id)?.MoveBy(by);
        }

        internal override void Read(XElement x)
        {
            base.Read(x);
            members = ((string)x.Attribute("members") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => new ElementId(int.Parse(s))).ToList();
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("members", string.Join(",", members));
        }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult { Continue = 0 }

    public enum FailureSeverity { None = 0, Warning = 1, Error = 2 }

    public class FailureMessageAccessor
    {
        internal FailureSeverity severity;
        internal string description;

        public FailureSeverity GetSeverity() => severity;
        public string GetDescriptionText() => description;
    }

    public class FailuresAccessor
    {
        internal readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();

        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public void DeleteWarning(FailureMessageAccessor message) => messages.Remove(message);
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor preprocessor;

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            this.preprocessor = preprocessor;
            return this;
        }
    }

    public partial class Transaction
    {
        private FailureHandlingOptions failureHandlingOptions = new FailureHandlingOptions();

        public FailureHandlingOptions GetFailureHandlingOptions() => failureHandlingOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => failureHandlingOptions = options;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        private readonly Autodesk.Revit.DB.Document document;

        internal Document(Autodesk.Revit.DB.Document document) { this.document = document; }

        /// <summary>Groups the elements in a new group type; the origin is the middle of their boxes' bottom.</summary>
        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            var elements = elementIds.Select(document.GetElement).ToList();
            var boxes = elements.Select(e => e.get_BoundingBox(null)).Where(b => b != null).ToList();
            var type = Autodesk.Revit.DB.Document.New<GroupType>();
            document.Add(type);
            type.Name = $"Group {type.Id}";
            var group = Autodesk.Revit.DB.Document.New<Group>();
            group.typeId = type.Id;
            group.members = elementIds.ToList();
            group.LevelId = elements[0].LevelId;
            group.Location = new LocationPoint(group, new XYZ((boxes.Min(b => b.Min.X) + boxes.Max(b => b.Max.X)) / 2,
                (boxes.Min(b => b.Min.Y) + boxes.Max(b => b.Max.Y)) / 2, boxes.Min(b => b.Min.Z)), 0);
            return document.Add(group);
        }
    }
}
