using System;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View.FamilyProperty;
using CALVADOR.Plugin.WPF.ViewModel;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Opens the property window modally. Its view model receives the command data and the window
    /// itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    class PropertyClan : CustomExternalCommand
    {
        protected override string ModuleCode => Author.Author.Authorize.codeGeneral;

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                IsSingleThreadExecute = true;

                UIApplication revitApplication = commandData.Application;
                UIDocument uidoc = commandData.Application.ActiveUIDocument;
                Document doc = uidoc.Document;

                PropertyIndexWPF window = new PropertyIndexWPF();
                PropertyIndexWPFModel model = new PropertyIndexWPFModel(commandData, window);
                window.DataContext = model;
                window.ShowDialog();

                return Result.Succeeded;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Succeeded;
            }
        }
    }
}
