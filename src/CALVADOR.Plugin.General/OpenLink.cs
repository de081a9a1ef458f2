/*
 * Opens a picked Revit link in a second instance of the running executable, then watches the link
 * file and offers to reload the link when the file is saved. The command starts the process and
 * records the file's last write time, then a background task waits until the file is reported in
 * use, which is taken as the second instance having opened it. After that a one-second timer polls
 * the file. Each newer write time raises the event handler, which asks the user on the dispatcher
 * and reloads the link type. Polling ends once the file is no longer in use.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CALVADOR.Plugin.Common;
using CALVADOR.Plugin.Common.Helper;
using CALVADOR.Plugin.Common.Log;
using CALVADOR.Plugin.Common.Revit.Widgets;
using CALVADOR.Plugin.Contracts.Revit;
using CALVADOR.Plugin.WPF.EventHandler;
using Application = System.Windows.Forms.Application;
using Document = Autodesk.Revit.DB.Document;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CALVADOR.Plugin.General
{
    [Transaction(TransactionMode.Manual)]
    internal class OpenLink : CustomExternalCommand
    {
        /// <summary>
        /// Shared between the continuation that creates it and TestingCallback, which stops it on
        /// each tick and restarts it only while monitoring should continue.
        /// </summary>
        private Timer testingDocumentsTimer;

        /// <summary>
        /// Limit in milliseconds for waiting for the new process to lock the file: 300000 ms is
        /// five minutes.
        /// </summary>
        private long waitingTimeMax = 300000L;

        /// <summary>
        /// State handed from CustomExecute to TestingCallback; it is replaced each time the command
        /// runs.
        /// </summary>
        private CallbackFileInfo callbackFileInfo;

        protected override string ModuleCode
        {
            get => Author.Author.Authorize.codeGeneral;
        }

        public override Result CustomExecute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                // 禁用多线程。
                IsSingleThreadExecute = true;

                if (commandData == null) throw new ArgumentNullException(nameof(commandData));

                var uidoc = commandData.Application.ActiveUIDocument;
                var doc = uidoc.Document;
                var uiSelection = uidoc.Selection;
                RevitLinkInstance revitLinkInstance = null;
                try
                {
                    revitLinkInstance =
                        doc.GetElement(uiSelection.PickObject(ObjectType.Element,
                            SelectionFilterHelper.GetSelectionFilter(doc, s => s is RevitLinkInstance))) as RevitLinkInstance;
                }
                catch (OperationCanceledException)
                {
                    // Cancelling the pick with Escape ends the command quietly instead of being
                    // logged as a failure.
                    return Result.Succeeded;
                }

                var path = revitLinkInstance.GetLinkDocument().PathName;

                var revitEventHandler = new RevitEventHandler();

                var isOpen = MessageBox.Show("MESSAGE_1" + revitLinkInstance.Name + "MESSAGE_2", "TITLE_1",
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                if (!isOpen)
                {
                    return Result.Succeeded;
                }

                if (!File.Exists(path))
                {
                    TaskDialog.Show("TITLE_2", "MESSAGE_3");
                    return Result.Succeeded;
                }

                // Returns false as soon as the file is reported in use, and true only when the
                // five-minute limit passes first. It spins without sleeping while it waits.
                var waitToExecuteFn = new Func<bool>(() =>
                {
                    var b = false;
                    var s = new Stopwatch(); s.Start();
                    bool isBreak;
                    do
                    {
                        // 通过检查文件是否被占用判断模型文档是否已在新进程中打开。
                        b = !FileHelper.IsFileInUse(path);
                        if (!b) { break; }
                        isBreak = s.ElapsedMilliseconds > waitingTimeMax;
                        if (isBreak) { return true; }
                    } while (b);
                    return false;
                });

                // 打开新进程
                var startInfo = new ProcessStartInfo
                {
                    // 自己的程序
                    FileName = Application.ExecutablePath,
                    Arguments = "\"" + path + "\""
                };
                var process = new Process
                {
                    StartInfo = startInfo
                };
                // The new instance gets the quoted link path as its only argument, so paths with
                // spaces stay one argument.
                process.Start();

                // Releases only the local Process handle; the started instance keeps running.
                process.Dispose();

                // Baseline write time, taken before the new instance can save, so the first later
                // save counts as newer.
                var fileUpdateDate = new FileInfo(path).LastWriteTime;
                callbackFileInfo = new CallbackFileInfo(path, fileUpdateDate,
                    doc.GetElement(revitLinkInstance.GetTypeId()) as RevitLinkType, revitEventHandler);

                // The wait runs off the Revit thread so the command can return at once. Monitoring
                // starts only if the file became locked, not after a timeout.
                Task.Run(waitToExecuteFn).ContinueWith(t =>
                {
                    if (!t.Result)
                    {
                        testingDocumentsTimer = new System.Timers.Timer(1000d);
                        testingDocumentsTimer.Elapsed += new System.Timers.ElapsedEventHandler(TestingCallback);
                        testingDocumentsTimer.Start();
                    }
                });

                return Result.Succeeded;
            }
            catch (Exception e)
            {
                ErrorLog.WritingErrorLog(e);
                return Result.Failed;
            }
        }

        private void TestingCallback(object sender, ElapsedEventArgs e)
        {
            // Stopping first keeps ticks from overlapping while a check or a pending dialog is
            // still running.
            testingDocumentsTimer?.Stop();

            var path = callbackFileInfo.Path;
            // The file no longer being in use means the other instance has closed it, so the timer
            // is disposed and not restarted.
            if (string.IsNullOrWhiteSpace(path) || !FileHelper.IsFileInUse(path))
            {
                testingDocumentsTimer?.Dispose();
                return;
            }

            try
            {
                var fileCurrentTime = new FileInfo(path).LastWriteTime;
                // Example: baseline 10:00:00, saved at 10:05:12, so the prompt fires once and
                // 10:05:12 becomes the new baseline.
                if (fileCurrentTime > callbackFileInfo.FileUpdateDate)
                {
                    callbackFileInfo.FileUpdateDate = fileCurrentTime;
                    // Link reloading must run inside a Revit API context, so the work is raised
                    // through the handler rather than done on the timer thread.
                    callbackFileInfo.RevitEventHandler.Raise((uiapp, o) =>
                    {
                        // The dialog goes through the dispatcher of the thread that created
                        // callbackFileInfo, which is the command's thread.
                        callbackFileInfo.Dispatcher.Invoke(() =>
                        {
                            if (MessageBox.Show("您是否需要再次加载该链接？", "加载确认", MessageBoxButton.YesNo,
                                MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                try
                                {
                                    var loadResult = callbackFileInfo.Type.Load();
                                    if (loadResult.LoadResult != LinkLoadResultType.LinkLoaded)
                                        MessageBox.Show("链接加载失败：" + loadResult.LoadResult, "加载确认");
                                }
                                catch (Exception err)
                                {
                                    ConsoleUtil.WriteLine(err);
                                    MessageBox.Show("链接加载失败：" + err.Message, "加载确认");
                                }
                            }

                            // The timer restarts only after the user has answered, so a second
                            // save cannot raise a second prompt meanwhile.
                            testingDocumentsTimer?.Start();
                        });
                    });
                    return;
                }

                if (testingDocumentsTimer != null)
                {
                    testingDocumentsTimer?.Start();
                }
            }
            catch (Exception err)
            {
                // After an exception the timer stays stopped, so monitoring ends.
                ConsoleUtil.WriteLine(err);
            }
        }

        /// <summary>
        /// Inherits DispatcherObject so that it captures the creating thread's Dispatcher for the
        /// reload prompt.
        /// </summary>
        private class CallbackFileInfo : DispatcherObject
        {
            public CallbackFileInfo(string path, DateTime fileUpdateDate, RevitLinkType type, RevitEventHandler revitEventHandler)
            {
                Path = path;
                FileUpdateDate = fileUpdateDate;
                RevitEventHandler = revitEventHandler;
                Type = type;
            }

            public string Path { get; set; }

            public DateTime FileUpdateDate { get; set; }

            public RevitEventHandler RevitEventHandler { get; }

            public RevitLinkType Type { get; set; }
        }
    }
}
