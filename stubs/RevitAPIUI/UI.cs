// Stand-in for Autodesk's RevitAPIUI.dll (not Revit): the UI application and document, picks
// answered from a queue that the host fills (an empty queue is the user pressing Esc), task
// dialogs printed to the console, and external events run when the host goes idle.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; set; }
    }

    public partial class UIControlledApplication
    {
        private readonly UIApplication m_uiapplication;

        public UIControlledApplication(UIApplication application) { m_uiapplication = application; }
    }

    public partial class UIApplication
    {
        private UIDocument active;

        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument => active;
        public event EventHandler<IdlingEventArgs> Idling;

        public UIDocument OpenAndActivateDocument(string path)
        {
            active = new UIDocument(Application.OpenDocumentFile(path), this);
            return active;
        }

        /// <summary>Stand-in only: what Revit does when it goes idle — runs the raised external events, then Idling.</summary>
        public void RunIdle()
        {
            posted = null; // Revit ran the posted command when control came back to it
            for (var round = 0; round < 10; round++)
            {
                var ran = ExternalEvent.RunPending(this);
                var idling = Idling;
                idling?.Invoke(this, new IdlingEventArgs());
                if (!ran && ExternalEvent.PendingCount == 0) return;
            }
        }
    }

    public partial class UIDocument
    {
        internal UIDocument(Document document, UIApplication application)
        {
            Document = document;
            Application = application;
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public UIApplication Application { get; }
        public Selection.Selection Selection { get; }

        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                if (value == null || value.Document != Document) throw new ArgumentException("The view is not a view of this document.");
                Document.activeViewId = value.Id;
                Journal.Write($"Active view: {value}");
            }
        }

        public void RefreshActiveView() { }

        private readonly Dictionary<int, UIView> views = new Dictionary<int, UIView>();

        /// <summary>The views opened in this stand-in's windows: every view that has been active.</summary>
        public IList<UIView> GetOpenUIViews()
        {
            var active = Document.ActiveView;
            if (active != null && !views.ContainsKey(active.Id.IntegerValue)) views[active.Id.IntegerValue] = new UIView(active);
            return views.Values.ToList();
        }
    }

    /// <summary>A view's window. The stand-in's drawing area is a fixed 1600 x 900 pixel rectangle.</summary>
    public partial class UIView
    {
        private IList<XYZ> corners;

        internal UIView(View view)
        {
            ViewId = view.Id;
            View = view;
            ZoomToFit();
        }

        internal View View { get; }
        public ElementId ViewId { get; }
        public Rectangle GetWindowRectangle() => new Rectangle(0, 0, 1600, 900);
        public IList<XYZ> GetZoomCorners() => corners.ToList();

        public void ZoomToFit()
        {
            var boxes = new FilteredElementCollector(View.Document, ViewId).Select(e => e.get_BoundingBox(View)).Where(b => b != null).ToList();
            corners = boxes.Count == 0
                ? new List<XYZ> { new XYZ(-50, -50, 0), new XYZ(50, 50, 0) }
                : new List<XYZ> { new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z)), new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z)) };
        }

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            corners = new List<XYZ> { viewCorner1, viewCorner2 };
            Journal.Write($"Zoom {View}: {viewCorner1} to {viewCorner2}");
        }
    }

    public class ExternalEvent
    {
        private static readonly Queue<ExternalEvent> Pending = new Queue<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            if (Pending.Contains(this)) return ExternalEventRequest.Pending;
            Pending.Enqueue(this);
            return ExternalEventRequest.Accepted;
        }

        internal static int PendingCount => Pending.Count;

        internal static bool RunPending(UIApplication app)
        {
            var ran = Pending.Count > 0;
            while (Pending.Count > 0)
            {
                var e = Pending.Dequeue();
                Journal.Write($"External event: {e.handler.GetName()}");
                e.handler.Execute(app);
            }
            return ran;
        }
    }

    public enum ExternalEventRequest { Accepted = 0, Pending = 1, Denied = 2, TimedOut = 3 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Yes = 6, No = 7, Close = 8 }

    public static class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Journal.Write($"TaskDialog \"{title}\": {mainInstruction}");
            return TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4, LinkedElement = 5, Subelement = 6 }
    public enum PickBoxStyle { Crossing = 0, Enclosing = 1, Directional = 2 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class PickedBox
    {
        internal PickedBox(XYZ min, XYZ max) { Min = min; Max = max; }
        public XYZ Min { get; }
        public XYZ Max { get; }
    }

    public partial class Selection
    {
        private readonly Document document;
        private readonly Queue<object> answers = new Queue<object>();
        private List<ElementId> selected = new List<ElementId>();

        internal Selection(Document document) { this.document = document; }

        /// <summary>Stand-in only: the answer to the next PickObject(s) call — ids, each with the point it was picked at (or null).</summary>
        public void QueuePick(IList<ElementId> ids, IList<XYZ> points) =>
            answers.Enqueue(ids.Select((id, i) => Tuple.Create(id, points != null && i < points.Count ? points[i] : null)).ToList());

        /// <summary>Stand-in only: the answer to the next PickBox call.</summary>
        public void QueueBox(XYZ first, XYZ second) => answers.Enqueue(new PickedBox(first, second));

        public ICollection<ElementId> GetElementIds() => selected.ToList();

        public void SetElementIds(ICollection<ElementId> ids)
        {
            selected = ids.ToList();
            Journal.Write($"Selection: [{string.Join(", ", selected)}]");
        }

        public Reference PickObject(ObjectType type) => PickObject(type, (ISelectionFilter)null, null);
        public Reference PickObject(ObjectType type, string prompt) => PickObject(type, null, prompt);
        public Reference PickObject(ObjectType type, ISelectionFilter filter) => PickObject(type, filter, null);

        public Reference PickObject(ObjectType type, ISelectionFilter filter, string prompt) =>
            PickObjects(type, filter, prompt).FirstOrDefault() ?? throw new Autodesk.Revit.Exceptions.OperationCanceledException();

        public IList<Reference> PickObjects(ObjectType type) => PickObjects(type, null, null);
        public IList<Reference> PickObjects(ObjectType type, string prompt) => PickObjects(type, null, prompt);
        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter) => PickObjects(type, filter, null);

        public IList<Reference> PickObjects(ObjectType type, ISelectionFilter filter, string prompt)
        {
            if (answers.Count == 0 || !(answers.Peek() is List<Tuple<ElementId, XYZ>>))
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            var picks = (List<Tuple<ElementId, XYZ>>)answers.Dequeue();
            var result = new List<Reference>();
            foreach (var pick in picks)
            {
                var e = document.GetElement(pick.Item1);
                // the user cannot pick what is missing or what the filter refuses
                if (e == null || filter != null && !filter.AllowElement(e)) continue;
                result.Add(new Reference(e) { GlobalPoint = pick.Item2 ?? e.get_BoundingBox(null)?.Min });
            }
            Journal.Write($"Picked: [{string.Join(", ", result.Select(r => r.ElementId))}]{(prompt == null ? "" : " (" + prompt + ")")}");
            return result;
        }

        public PickedBox PickBox(PickBoxStyle style) => PickBox(style, null);

        public PickedBox PickBox(PickBoxStyle style, string prompt)
        {
            if (answers.Count == 0 || !(answers.Peek() is PickedBox))
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            var box = (PickedBox)answers.Dequeue();
            Journal.Write($"Picked box: {box.Min} to {box.Max}");
            return box;
        }
    }
}
