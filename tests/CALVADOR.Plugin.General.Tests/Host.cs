using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

// the add-in keeps its caches in files beside it: tests run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVADOR.Plugin.General.Tests
{
    /// <summary>Does Revit's part, as the example host does: a model of the test's own, picks, Execute, idling.</summary>
    public class Host
    {
        /// <summary>Levels at 0, 4 m and 8 m, a plan of the first, a 3D view, two walls and a floor.</summary>
        public const string Building = @"
  <ViewFamilyType id='1' name='3D View' family='ThreeDimensional'/>
  <ViewFamilyType id='2' name='Floor Plan' family='FloorPlan'/>
  <ViewFamilyType id='3' name='Building Section' family='Section'/>
  <LevelType id='4' name='Level Head'/>
  <Level id='5' name='Level 1' type='4' elevation='0'/>
  <Level id='6' name='Level 2' type='4' elevation='13.123359580052'/>
  <Level id='7' name='Level 3' type='4' elevation='26.246719160105'/>
  <ViewPlan id='10' name='Level 1' type='2' level='5'/>
  <View3D id='11' name='{3D}' type='1'/>
  <Element id='20' name='Wall A' category='OST_Walls' level='5'><box min='0,-0.5,0' max='30,0.5,13'/><curve start='0,0,0' end='30,0,0'/></Element>
  <Element id='21' name='Wall B' category='OST_Walls' level='5'><box min='-0.5,0,0' max='0.5,20,13'/><curve start='0,0,0' end='0,20,0'/></Element>
  <Element id='22' name='Floor L2' category='OST_Floors' level='6'><box min='0,0,12.5' max='30,20,13.1'/></Element>";

        public string Path { get; }
        public UIApplication UiApp { get; private set; }
        public UIDocument UiDoc { get; private set; }
        public Document Doc => UiDoc.Document;

        /// <summary>
        /// Each host writes its own model file under a new name, so tests never share a model. The
        /// view 10 is the plan in Host.Building.
        /// </summary>
        public Host(string elements, int activeView = 10, string background = "255,255,255")
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "calvador-" + Guid.NewGuid() + ".xml");
            File.WriteAllText(Path, $"<model activeView='{activeView}' background='{background}'>{elements}</model>");
            Reopen();
        }

        public void Reopen()
        {
            UiApp = new UIApplication(new Application());
            UiDoc = UiApp.OpenAndActivateDocument(Path);
        }

        public Host Pick(params int[] ids)
        {
            // The ids are queued for the next pick a command asks for.
            UiDoc.Selection.QueuePick(ids.Select(i => new ElementId(i)).ToList(), null);
            return this;
        }

        public Host Box(double x1, double y1, double x2, double y2)
        {
            // The two points are the corners of the next box pick.
            UiDoc.Selection.QueueBox(new XYZ(x1, y1, 0), new XYZ(x2, y2, 0));
            return this;
        }

        public Result Run(IExternalCommand command)
        {
            var message = "";
            var result = command.Execute(new ExternalCommandData(UiApp), ref message, new ElementSet());
            // Work that handlers queue for idling runs here, before the test asserts on the model.
            UiApp.RunIdle();
            return result;
        }

        public T Single<T>(Func<T, bool> where = null) where T : Element =>
            new FilteredElementCollector(Doc).OfClass(typeof(T)).Cast<T>().Single(where ?? (_ => true));

        public static void Near(XYZ expected, XYZ actual)
        {
            Assert.True(expected.IsAlmostEqualTo(actual, 1e-6), $"expected {expected}, got {actual}");
        }
    }
}
