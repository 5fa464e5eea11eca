/*
 * Refresh blocks on an empty Render-priority dispatcher call, so queued rendering work runs first
 * and the element repaints.
 */
using System;
using System.Windows;
using System.Windows.Threading;


namespace CymeDex.DMS
{
    public static class UIExtensionMethods
    {
        private static readonly Action EmptyDelegate = delegate() { };

        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
