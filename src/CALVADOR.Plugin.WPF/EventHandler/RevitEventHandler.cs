using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;
using CALVADOR.Plugin.General;

namespace CALVADOR.Plugin.WPF.EventHandler
{
    /// <summary>
    /// 在 Revit API 上下文中执行动作的外部事件
    /// </summary>
    public class RevitEventHandler : ExecuteEventHandler
    {
        private readonly Queue<Action<UIApplication>> actions = new Queue<Action<UIApplication>>();

        private readonly ExternalEvent externalEvent;

        public RevitEventHandler() : base(nameof(RevitEventHandler))
        {
            ExecuteAction = app =>
            {
                while (actions.Count > 0)
                {
                    actions.Dequeue()(app);
                }
            };
            externalEvent = ExternalEvent.Create(this);
        }

        public void Raise(Action<UIApplication, object> action, object args = null)
        {
            actions.Enqueue(app => action(app, args));
            externalEvent.Raise();
        }
    }
}
