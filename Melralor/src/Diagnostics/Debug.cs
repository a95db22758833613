/*
 * Collects diagnostic text lines in one static StringBuilder that any thread can append to or
 * clear. The singleton exposes a snapshot of that buffer to bound UI through GeneratedText.
 * Writers call WriteLine, and the UI refreshes only when UpdateDisplayBuffer copies the buffer and
 * raises the change notification, so lines written in between stay hidden until the next call.
 */
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Melralor.Diagnostics
{
    public class Debug : Melralor.Public.Common.ViewModelBase
    {
        private static Debug instance = null;       

        public static Debug Instance
        {
            get
            {
                // The same type lock guards creation here and every buffer access below, so all of
                // them are serialized against one another.
                lock (typeof(Debug))
                {
                    if (instance == null)
                    {
                        instance = new Debug();
                    }
                }
                return instance;
            }
        }

        private string generatedText;

        public string GeneratedText
        {
            get
            {
                // Reads and writes go through the singleton's field, so every Debug object sees
                // the same text.
                return Instance.generatedText;
            }

            set
            {
                Instance.generatedText = value;
            }
        }
        

        static Debug()
        {
            sBuilder = new StringBuilder();
        }

        public void UpdateDisplayBuffer()
        {
            lock (typeof(Debug))
            {
                GeneratedText = sBuilder.ToString();
            }
         
            
            // Raised after the lock is released, so bound listeners run without holding it.
            OnPropertyChanged("GeneratedText");
        }

        private static StringBuilder sBuilder;
        public static string GeneratedTextRaw 
        {
            get
            {
                // Builds the string straight from the live buffer, without going through the
                // GeneratedText snapshot.
                return sBuilder.ToString();
            }            
        }

       

        public static void WriteLine(string text)
        {
            lock (typeof(Debug))
            {
                sBuilder.AppendLine(text);
            }
        }

        public static void Clear()
        {
            lock (typeof(Debug))
            {
                sBuilder.Remove(0, sBuilder.Length);
            }
        }      


        public static void WarnIfThreadBackground()
        {
            if (System.Threading.Thread.CurrentThread.IsBackground)
            {
                WriteLine("Warning: running on a background thread");
            }
        }
    }
}
