// Stand-in for Autodesk's RevitAPI.dll (not Revit): the application events that an add-in's
// start subscribes to.
using System;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class ControlledApplication
    {
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpeningEventArgs> DocumentOpening;
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class ApplicationInitializedEventArgs : EventArgs { }

    public class DocumentCreatedEventArgs : EventArgs { }

    public class DocumentOpeningEventArgs : EventArgs { }
}
