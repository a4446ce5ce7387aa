/*
 * Installs a handler that marks every unhandled UI-thread exception as handled. The exception is
 * when the process file name ends in vshost.exe: then Debug is set instead and exceptions behave
 * as usual.
 */
using System;
using System.Windows;

using System.Windows.Ink;
using System.Windows.Threading;



namespace peltaza
{
    public partial class App : Application
    {
        static public MainWindow AppM = null;

        static public bool Debug = false;
        public App()
        {
            System.Diagnostics.Process curProcess = System.Diagnostics.Process.GetCurrentProcess();
            string filename1 = curProcess.MainModule.FileName;
            if (!filename1.EndsWith("vshost.exe"))
            {
                this.DispatcherUnhandledException +=
                    new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(
                        App_DispatcherUnhandledException);
            }
            else Debug = true;
        }
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {

            // Keeps the application running after any such exception.
            e.Handled = true;

        }


    }

}
