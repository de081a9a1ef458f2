// Stand-in for Autodesk's RevitAPIUI.dll (not Revit): posting one of Revit's own commands. The
// stand-in has no tools of its own to run, so a posted command is journalled and stays pending.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>Revit's own commands, by Revit's own values (the add-in casts raw numbers).</summary>
    public enum PostableCommand
    {
        Section = 32955,
    }

    public class RevitCommandId
    {
        public string Name { get; private set; }

        public static RevitCommandId LookupPostableCommandId(PostableCommand command) => new RevitCommandId { Name = command.ToString() };
    }

    public partial class UIApplication
    {
        private RevitCommandId posted;

        public bool CanPostCommand(RevitCommandId commandId) => commandId != null && posted == null;

        public void PostCommand(RevitCommandId commandId)
        {
            if (!CanPostCommand(commandId)) throw new InvalidOperationException("The command cannot be posted.");
            posted = commandId;
            Journal.Write($"Posted command: {commandId.Name}");
        }
    }
}
