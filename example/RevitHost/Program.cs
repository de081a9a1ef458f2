// The example host: does Revit's part for one command of the add-in.
//   RevitHost <model.xml> <CommandClass> [--pick id[@x,y,z][,...]] [--box x1,y1,x2,y2] [--save out.xml]
// Each --pick or --box answers one pick call, in order. It opens the model, queues the picks,
// runs the command through Execute as Revit does, runs the raised external events and idling,
// prints the result and saves the model (to --save, else in place).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Contracts.Revit;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: RevitHost <model.xml> <CommandClass> [--pick id[@x,y,z][,...]] [--box x1,y1,x2,y2] [--save out.xml]");
                return 2;
            }
            var uiApp = new UIApplication(new Application());
            var uiDoc = uiApp.OpenAndActivateDocument(args[0]);
            string save = null;
            for (var i = 2; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                if (args[i] == "--save") save = value;
                else if (args[i] == "--box")
                {
                    var v = value.Split(',').Select(Number).ToArray();
                    uiDoc.Selection.QueueBox(new XYZ(v[0], v[1], 0), new XYZ(v[2], v[3], 0));
                }
                else if (args[i] == "--pick")
                {
                    var ids = new List<ElementId>();
                    var points = new List<XYZ>();
                    // ids are separated by commas, a point's numbers too: "12@1,2,3,13"
                    var parts = value.Split(',');
                    for (var p = 0; p < parts.Length; p++)
                    {
                        var at = parts[p].Split('@');
                        ids.Add(new ElementId(int.Parse(at[0])));
                        points.Add(at.Length == 1 ? null : new XYZ(Number(at[1]), Number(parts[++p]), Number(parts[++p])));
                    }
                    uiDoc.Selection.QueuePick(ids, points);
                }
            }

            Type[] types;
            try
            {
                types = typeof(CustomExternalCommand).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types; // the WPF windows cannot load here; the commands can
            }
            var type = types.FirstOrDefault(t => t != null && t.Name == args[1] && typeof(IExternalCommand).IsAssignableFrom(t));
            if (type == null)
            {
                Console.WriteLine($"No command class {args[1]} in the add-in.");
                return 2;
            }
            var command = (IExternalCommand)Activator.CreateInstance(type, true);
            var message = "";
            var result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            uiApp.RunIdle();
            Console.WriteLine($"Result: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}");
            if (save != null) uiDoc.Document.SaveAs(save);
            else uiDoc.Document.Save();
            return 0;
        }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
    }
}
