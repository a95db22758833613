using System;

namespace Melralor.Public.Common
{
    public enum ErrorSeverity
    {
        Warning,
        SEV_MODERATE,
        ERROR
    }

    /// <summary>
    /// One entry of an entity's error list.
    /// </summary>
    [Serializable]
    public class Error
    {
        public Exception Exception { get; set; }

        public ErrorSeverity ErrorSeverity { get; set; }

        private string message;

        /// <summary>
        /// The exception's message when none is set, so the list can tell repeated errors apart.
        /// </summary>
        public string Message
        {
            get
            {
                if (message == null && Exception != null)
                    return Exception.Message;
                return message;
            }
            set { message = value; }
        }
    }
}
