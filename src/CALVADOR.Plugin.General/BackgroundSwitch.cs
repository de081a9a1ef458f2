/*
 * Flips the Revit application background colour between white and black each time the command
 * runs. It reads the current colour, checks it against pure white, and writes the opposite. Any
 * exception is logged and the command returns Result.Failed.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    public class BackgroundSwitch : CustomExternalCommand
    {
        protected override string ModuleCode => Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var result = Result.Succeeded;
            try
            {
                if (commandData == null)
                {
                    // This throw is inside the try, so a null commandData is not passed on to the
                    // caller; it is logged and becomes Result.Failed.
                    throw new ArgumentNullException(nameof(commandData));
                }

                Autodesk.Revit.DB.Color color;
                bool isWhite;

                #region 程序主逻辑
                color = commandData.Application.Application.BackgroundColor;
                // Only exact (255,255,255) counts as white. An off-white such as (250,250,250) is
                // treated as not white, so the else branch sets it to white.
                isWhite = ((color.Red == 255) && (color.Green == 255) && (color.Blue == 255));


                if (isWhite)
                {
                    // White turns black, and black turns white on the next run.
                    commandData.Application.Application.BackgroundColor = new Autodesk.Revit.DB.Color(0, 0, 0);
                }
                else
                {
                    commandData.Application.Application.BackgroundColor = new Autodesk.Revit.DB.Color(255, 255, 255);
                }
                #endregion
            }
            catch (Exception ex)
            {
                ErrorLog.WritingErrorLog(ex);
                result = Result.Failed;
                // This early return skips watch.StopExample, so that call runs only on the success
                // path.
                return result;
            }
            watch.StopExample();
            return result;
        }
    }
}
