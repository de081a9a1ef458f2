// Stand-in for Autodesk's RevitAPI.dll (not Revit): Revit links. A linked model is any model file
// of this stand-in's XML format (named .rvt). The host's model file keeps its links:
//   <RevitLinkType id="30" name="B.rvt" path="B.rvt" loaded="true"/>   (path relative to the host's folder, or absolute)
//   <RevitLinkInstance id="31" name="B.rvt" type="30" pinned="true"/>
// Load and Unload run in a transaction of their own, so they journal their change as Revit's
// own commands do, and throw while another transaction is open.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    public enum LinkLoadResultType { LinkLoaded = 1, LinkNotFound = 2, LinkNotOpenable = 3 }

    public class LinkLoadResult
    {
        internal LinkLoadResult(LinkLoadResultType result, ElementId id) { LoadResult = result; ElementId = id; }
        public LinkLoadResultType LoadResult { get; }
        public ElementId ElementId { get; }
    }

    public class ModelPath
    {
        internal ModelPath(string path) { UserVisiblePath = path; }
        internal string UserVisiblePath { get; }
    }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string path) => new ModelPath(path);
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.UserVisiblePath;
    }

    public class ExternalFileReference
    {
        private readonly string path;
        internal ExternalFileReference(string path) { this.path = path; }
        public ModelPath GetAbsolutePath() => new ModelPath(path);
    }

    public class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) { IsRelative = relative; }
        internal bool IsRelative { get; }
    }

    public interface ISaveSharedCoordinatesCallback { }

    public class RevitLinkType : ElementType
    {
        private string path = "";
        private bool loaded;
        private Document linkDocument;

        protected RevitLinkType() { }

        private string FullPath => Path.Combine(Path.GetDirectoryName(Document.PathName), path);

        /// <summary>The linked model, read from its file while the link is loaded.</summary>
        internal Document LinkDocument => loaded ? linkDocument ?? (linkDocument = Document.Load(Document.Application, FullPath)) : null;

        public static bool IsLoaded(Document document, ElementId typeId) => document.GetElement(typeId) is RevitLinkType t && t.loaded;

        public ExternalFileReference GetExternalFileReference() => new ExternalFileReference(FullPath);

        public static LinkLoadResult Create(Document document, ModelPath path, RevitLinkOptions options)
        {
            var full = Path.GetFullPath(path.UserVisiblePath);
            if (document.elements.Values.OfType<RevitLinkType>().Any(t => t.FullPath == full))
                throw new ArgumentException($"The document already contains a link to {full}.");
            var folder = Path.GetDirectoryName(document.PathName) + Path.DirectorySeparatorChar;
            var type = Document.New<RevitLinkType>();
            type.path = options.IsRelative && full.StartsWith(folder) ? full.Substring(folder.Length) : full;
            type.Name = Path.GetFileName(full);
            document.Add(type);
            return new LinkLoadResult(type.Open(), type.Id);
        }

        public LinkLoadResult Load()
        {
            using (var t = new Transaction(Document, "Reload " + Name))
            {
                t.Start();
                var result = Open();
                t.Commit();
                return new LinkLoadResult(result, Id);
            }
        }

        public void Unload(ISaveSharedCoordinatesCallback callback)
        {
            using (var t = new Transaction(Document, "Unload " + Name))
            {
                t.Start();
                Changing();
                loaded = false;
                linkDocument = null;
                t.Commit();
            }
        }

        /// <summary>Reads the linked file afresh; the link is loaded when it is a model.</summary>
        private LinkLoadResultType Open()
        {
            Changing();
            linkDocument = null;
            loaded = false;
            if (!File.Exists(FullPath)) return LinkLoadResultType.LinkNotFound;
            try
            {
                linkDocument = Document.Load(Document.Application, FullPath);
            }
            catch (Exception)
            {
                return LinkLoadResultType.LinkNotOpenable;
            }
            loaded = true;
            return LinkLoadResultType.LinkLoaded;
        }

        internal override void Read(XElement x)
        {
            base.Read(x);
            path = (string)x.Attribute("path") ?? "";
            loaded = (bool?)x.Attribute("loaded") ?? false;
            linkDocument = null;
        }

        internal override void Write(XElement x)
        {
            base.Write(x);
            x.SetAttributeValue("path", path);
            x.SetAttributeValue("loaded", loaded);
        }
    }

    public class RevitLinkInstance : Element
    {
        protected RevitLinkInstance() { }

        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId)
        {
            var type = document.GetElement(revitLinkTypeId) as RevitLinkType
                       ?? throw new ArgumentException($"{revitLinkTypeId} is not a Revit link type.");
            var instance = Document.New<RevitLinkInstance>();
            instance.typeId = revitLinkTypeId;
            instance.Name = type.Name;
            return document.Add(instance);
        }

        public Document GetLinkDocument() => (Document.GetElement(typeId) as RevitLinkType)?.LinkDocument;
    }
}
