/*
 * Wraps a replaceable delegate as a Revit external event handler, so whatever action is assigned
 * when Revit calls Execute runs with the UIApplication passed in.
 */
using Autodesk.Revit.UI;
using System;

namespace CALVADOR.Plugin.General {
    public class ExecuteEventHandler : IExternalEventHandler {
        public string Name { get; private set; }
        public Action<UIApplication> ExecuteAction { get; set; }

        public ExecuteEventHandler(string name) {
            Name = name;
        }

        public void Execute(UIApplication app) {
            // A null action makes this a no-op, and any exception from the action is swallowed
            // here, so the failure never reaches Revit.
            try {
                if (ExecuteAction is not null) {
                    ExecuteAction(app);
                }
            } catch {
                // ignored
            }
        }

        public string GetName() {
            return Name;
        }
    }
}
