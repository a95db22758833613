/*
 * Flattens an exception and its InnerException chain into one string. It produces either the
 * messages joined by a delimiter, or a full trace with message, type and stack-trace sections for
 * each exception. All public entry points funnel into one recursive builder and turn any exception
 * raised while formatting into a short failure text instead of throwing.
 */
using System;
using System.Linq;
using System.Text;

namespace Melralor.Diagnostics
{
    /// <summary>
    ///     The goal of the converter is to accomodate
    ///     really arbitrarily-nested exceptions.
    ///     note that "nested" refers to InnerException links
    /// </summary>
    public class ExceptionMessageHelper
    {
        /// <summary>
        /// Every innerexception is appended (if non-null) and an InnerException is searched further until all non-null.
        /// </summary>
        /// <param name="ex"></param>
        public static string GetExceptionFullTrace(Exception ex)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // In full-trace mode each exception in the chain adds its own three sections, and
                // "\r\n" separates one exception's block from the next.
                GetExceptionMessageInner(ex, sb, false, "\r\n");

                return sb.ToString();
            }
            catch(Exception ex2)
            {
                return "Failed to get exception full trace. Inner ex:" + ex2.Message;
            }
        }

      

        public static string GetExceptionMessage(Exception ex, string delimiter)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Example with delimiter "; ": an outer "A" wrapping "B" gives "A; B". A null ex
                // raises inside the builder and ends in the catch below.
                GetExceptionMessageInner(ex, sb, true, delimiter);

                return sb.ToString();
            }
            catch(Exception ex2)
            {
                return "Failed to get exception Message. Inner ex:" + ex2.Message;
            }
        }


        /// <summary>
        /// Uses delimiter "\r\n"
        /// </summary>
        public static string GetExceptionMessage(Exception ex)
        {
            try
            {
                return GetExceptionMessage(ex, "\r\n");
            }
            catch(Exception ex2)
            {
                return "Failed to get exception Message. Inner ex:" + ex2.Message;
            }
        }

        private static void GetExceptionMessageInner(Exception ex, StringBuilder sb, bool messageOnly, string messageDelimiter)
        {
            if (!messageOnly)
            {
                sb.Append("\r\n--------------Message-----------------\r\n" + ex.Message);
                sb.Append("\r\n--------------Ex type-----------------\r\n" + ex.GetType().ToString());
                sb.Append("\r\n\r\n--------------StackTrace--------------\r\n" + ex.StackTrace);
            }
            else
            {
                sb.Append(ex.Message);
            }

            // Recursion stops at the first exception without an inner one, and the delimiter is
            // written only between entries, never after the last.
            if (ex.InnerException != null)
            {
                sb.Append(messageDelimiter);
                GetExceptionMessageInner(ex.InnerException, sb, messageOnly, messageDelimiter);
            }
        }

    }
}
