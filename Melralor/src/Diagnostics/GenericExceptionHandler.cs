/*
 * Reports an exception by logging its inner-exception message chain to Debug. On request it also
 * shows the chain in a message box on the WPF dispatcher thread. Both public entry points share
 * one private routine.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace Melralor.Diagnostics
{
    public class GenericExceptionHandler
    {
        public static void HandleException(Exception ex, bool showErrorMonit)
        {
            HandleException(ex, showErrorMonit, false);
        }

        public static void LogUnhandledException(Exception ex, bool showErrorMonit)
        {
            HandleException(ex, showErrorMonit, true);
        }
        
        private static void HandleException(Exception ex, bool showErrorMonit, bool unhandled)
        {
            string debugLogMessage = null;

            string exMessage = null;
         
            // Messages only, joined by "\n"; stack traces are not included.
            exMessage = ExceptionMessageHelper.GetExceptionMessage(ex, "\n");

           
           debugLogMessage = "\r\n_______________________Unhandled exception log start__________________________\r\n" + exMessage + "\r\n_______________________Unhandled exception log end____________________________\r\n";
            
            
            Debug.WriteLine(debugLogMessage);
         
            if (showErrorMonit)
            { 
                // The prefix changes only the text shown to the user, because the log line above
                // was already written.
                if (ex is System.NotSupportedException)
                {
                    exMessage = "Specified operation is not supported. Details:\r\n\r\n" + exMessage;
                }

                if (Application.Current.Dispatcher.CheckAccess())
                {
                    
                    MessageBox.Show((exMessage));
                }
                else
                {
                    // Off the UI thread the box is queued to the dispatcher, and Wait blocks the
                    // caller until the box is closed.
                    Application.Current.Dispatcher.BeginInvoke((ThreadStart)(() => { MessageBox.Show((exMessage)); }), new object[0]).Wait();
                 
                }

            }
           
        }




    }
}
