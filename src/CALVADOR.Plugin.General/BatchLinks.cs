/*
 * Lets the user pick Revit files and link them into the active document, reusing link types it
 * already has. The link types are sorted first: types with no placed instance count as unused, and
 * types behind placed instances that are not loaded count as unloaded. Each selected path is
 * compared with the absolute path of those types. A path matching an unloaded type reloads that
 * type. A path matching an unused type has that type deleted and is then linked again. Any other
 * path is linked fresh in one shared transaction, and each new instance is pinned.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

using CALVADOR.Plugin.Common.Log;

using CALVADOR.Plugin.Author.Author;
using CALVADOR.Plugin.Contracts.Revit;

namespace CALVADOR.Plugin.General
{
    /// <summary>
    /// Manual mode lets the command open its own transactions, so deleting unused types and
    /// creating new links can be committed separately.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    internal class BatchLinks : CustomExternalCommand 
    {
        protected override string ModuleCode => Authorize.codeGeneral;
        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uidoc;
            Document doc;
            string oldDirectory;
            string folderPath;
            List<RevitLinkType> unusedLinkTypes;
            List<RevitLinkType> unloadedLinkTypes;
            List<string> usedTypeIds;
            Transaction trans;
            Result result = Result.Succeeded;
            try
            {
                uidoc = commandData.Application.ActiveUIDocument;
                doc = uidoc.Document;
                // PathName is empty for a document that has never been saved, so the dialog then
                // opens without a starting folder.
                oldDirectory = doc.PathName;
                folderPath = "";
                if (oldDirectory != null && oldDirectory != "")
                {
                    string parentDirectory = Directory.GetParent(oldDirectory).FullName;
                    // This changes the working directory of the whole process, not just of this
                    // command.
                    Directory.SetCurrentDirectory(parentDirectory);
                    folderPath = Directory.GetCurrentDirectory();
                }
                // Type ids are compared as strings, so a link type counts as used when any placed
                // instance refers to it.
                usedTypeIds = (from o in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                                       select o.GetTypeId().ToString()).ToList<string>();
                unusedLinkTypes = (from o in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkType)).Cast<RevitLinkType>()
                                  where !usedTypeIds.Contains(o.Id.ToString())
                                  select o).ToList<RevitLinkType>();
                // A type with several unloaded instances appears once per instance in the list
                // built below, but the lookup only needs the first match.
                List<RevitLinkInstance> unloadedInstances = (from o in new FilteredElementCollector(doc).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                                                             where !RevitLinkType.IsLoaded(doc, o.GetTypeId())
                                                             select o).ToList<RevitLinkInstance>();
                unloadedLinkTypes = (from o in unloadedInstances
                                   select doc.GetElement(o.GetTypeId())).Cast<RevitLinkType>().ToList<RevitLinkType>();
                // A single transaction object is reused: it is started and committed once per
                // deleted unused type, then once more for all new links.
                trans = new Transaction(doc, "Reload Link R22");
                OpenFileDialog openFileDialog = new OpenFileDialog();
                if (folderPath != "")
                {
                    openFileDialog.InitialDirectory = folderPath;
                }
                openFileDialog.Filter = "Ria|*.rvt";
                openFileDialog.DefaultExt = "rvt";
                openFileDialog.RestoreDirectory = true;
                openFileDialog.Multiselect = true;
                openFileDialog.Title = "Chọn link R22 để nhập vào file";
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    List<string> newRevitLinkInstances = new List<string>();
                    string[] fileNames = openFileDialog.FileNames;
                    foreach (string path in fileNames)
                    {
                        try
                        {
                            RevitLinkType unloadedLinkType = null;
                            RevitLinkType unusedLinkType = null;
                            if (unloadedLinkTypes.Count != 0)
                            {
                                // The match is exact string equality between the user-visible
                                // absolute path and the dialog path, so any difference in spelling
                                // or case gives no match.
                                unloadedLinkType = unloadedLinkTypes.FirstOrDefault(o => ModelPathUtils.ConvertModelPathToUserVisiblePath(o.GetExternalFileReference().GetAbsolutePath()) == path);
                            }
                            if (unusedLinkTypes.Count != 0)
                            {
                                unusedLinkType = unusedLinkTypes.FirstOrDefault(o => ModelPathUtils.ConvertModelPathToUserVisiblePath(o.GetExternalFileReference().GetAbsolutePath()) == path);
                            }
                            string[] pathUnits = path.Split(new char[]
                            {
                                '\\'
                            });
                            // File names made of R, two digits and an underscore are skipped, so
                            // "R23_Arch.rvt" is ignored while "Arch.rvt" goes on; the open
                            // document itself is skipped too.
                            if (Regex.IsMatch(pathUnits[pathUnits.Length - 1], "^R(\\d{2})_.*$") || path == doc.PathName)
                            {
                                continue;
                            }
                            if (unloadedLinkType != null)
                            {
                                // Reloading keeps the existing type and its instances, so the path
                                // is not added to the list of new links.
                                unloadedLinkType.Load();
                            }
                            else if (unusedLinkType != null)
                            {
                                trans.Start();
                                // The stale type is removed in its own committed transaction
                                // before the same path is queued, so the new link does not sit
                                // beside a leftover type.
                                doc.Delete(unusedLinkType.Id);
                                trans.Commit();
                                newRevitLinkInstances.Add(path);
                            }
                            else
                            {
                                newRevitLinkInstances.Add(path);
                            }
                        }
                        catch
                        {
                        }
                    }
                    // All new links are created inside one transaction, so a failure on one path
                    // is caught per path and the rest still go through.
                    if (newRevitLinkInstances.Count != 0)
                    {
                        try
                        {
                            trans.Start();
                            foreach (string linkPath in newRevitLinkInstances)
                            {
                                try
                                {
                                    ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(linkPath);
                                    // The true argument asks Revit to store the link path as
                                    // relative.
                                    RevitLinkOptions revitLinkOp = new RevitLinkOptions(true);
                                    LinkLoadResult linkLoadResult = RevitLinkType.Create(doc, modelPath, revitLinkOp);
                                    // An instance is only placed when the type actually loaded; a
                                    // failed load can leave a type behind with no instance.
                                    if (linkLoadResult.LoadResult == LinkLoadResultType.LinkLoaded)
                                    {
                                        RevitLinkInstance revitLinkInstance = RevitLinkInstance.Create(doc, linkLoadResult.ElementId);
                                        // Pinning the new instance keeps it from being moved by
                                        // accident after placement.
                                        revitLinkInstance.Pinned = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            trans.Commit();
                        }
                        catch
                        {
                            // If the transaction is still open when an error reaches this point,
                            // the links created so far are committed, not rolled back.
                            if (trans.GetStatus() == TransactionStatus.Started)
                            {
                                trans.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result = Result.Succeeded;
                // Any error outside the per-file handlers is written to the log, and the command
                // still returns the value held in result.
                ErrorLog.WritingErrorLog(ex);
            }
            return result;
        }
    }
}
