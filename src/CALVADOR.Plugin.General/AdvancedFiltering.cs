using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.View.AdvancedFiltering;

namespace CALVADOR.Plugin.General
{
	[Transaction(TransactionMode.Manual)]
	public class AdvancedFiltering : CustomExternalCommand
	{
		private AdvancedFilteringWPF window;

		internal static AdvancedFiltering _class = null;

		public AdvancedFiltering() : base()
		{
		}

		public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
		{
			IsSingleThreadExecute = true;
			try
			{
				// ShowDialog blocks until the window closes; only then does the command return
				// Succeeded.
				window = new AdvancedFilteringWPF(_uiDocument);
				window.ShowDialog();
				return Result.Succeeded;
			}
			catch (Exception ex)
			{
				ErrorLog.WritingErrorLog(ex);
				// The window is closed only if it was created before the exception, and the
				// command returns Failed.
				window?.Close();
			}
			return Result.Failed;
		}

	}
}
