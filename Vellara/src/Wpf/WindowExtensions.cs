using System.Reflection;
using System.Windows;
using System.Windows.Threading;

namespace Vellara.Wpf
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Shows the window modally. An exception left unhandled while it is shown is reported through
        /// the error report and the window stays open. Returns whether the dialog said OK.
        /// </summary>
        public static bool ShowModalWithUnhandledExceptionHandling(this Window window)
        {
            void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
            {
                e.Handled = true;
                new ErrorReportManager(Assembly.GetExecutingAssembly()).HandleUnexpectedException(Extension.Messenger, e.Exception);
            }

            window.Dispatcher.UnhandledException += OnUnhandledException;
            try
            {
                return window.ShowDialog() == true;
            }
            finally
            {
                window.Dispatcher.UnhandledException -= OnUnhandledException;
            }
        }
    }
}
