// Stands in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.Application (the acmgd one): the drawings, the
// main window, modal dialogs (real WinForms dialogs shown modally) and the options dialog's event.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>Where each kind of dialog shown with persistSizeAndPosition was last closed.</summary>
        private static readonly Dictionary<string, Rectangle> dialogBounds = new Dictionary<string, Rectangle>();

        /// <summary>Raised when the options dialog opens, so that add-ins add their tabs.</summary>
        public static event TabbedDialogEventHandler DisplayingOptionDialog;

        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;

        public static Window MainWindow => Core.Application.MainWindow;

        /// <summary>The COM application object: there is no COM automation in the stand-in.</summary>
        public static object AcadApplication => throw new NotSupportedException("The AutoCAD stand-in has no COM automation object.");

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return ShowModalDialog(MainWindow.Handle, formToShow, true);
        }

        /// <summary>
        /// Shows <paramref name="formToShow"/> as a modal dialog owned by the window <paramref name="owner"/> and
        /// returns how it was closed; with <paramref name="persistSizeAndPosition"/> the dialog reopens where it was
        /// last closed.
        /// </summary>
        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow, bool persistSizeAndPosition)
        {
            if (formToShow == null)
                throw new ArgumentNullException(nameof(formToShow));
            var key = formToShow.GetType().FullName;
            if (persistSizeAndPosition && dialogBounds.TryGetValue(key, out var bounds))
            {
                formToShow.StartPosition = FormStartPosition.Manual;
                formToShow.Bounds = bounds;
            }
            var result = owner == IntPtr.Zero ? formToShow.ShowDialog() : formToShow.ShowDialog(new OwnerWindow(owner));
            if (persistSizeAndPosition)
                dialogBounds[key] = formToShow.Bounds;
            return result;
        }

        /// <summary>Opens the options dialog: one tab per add-in that answers <see cref="DisplayingOptionDialog"/>.</summary>
        internal static DialogResult ShowOptionsDialog()
        {
            var e = new TabbedDialogEventArgs();
            EventRaiser.Raise(DisplayingOptionDialog, null, e);
            using (var dialog = new OptionsDialog(e.Tabs))
                return ShowModalDialog(dialog);
        }

        private sealed class OwnerWindow : IWin32Window
        {
            internal OwnerWindow(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
