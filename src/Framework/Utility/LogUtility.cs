using System;
using System.Text;

namespace Dalravik.Framework.Utility
{
    /// <summary>
    /// Formats what is written to the log.
    /// </summary>
    public static class LogUtility
    {
        /// <summary>
        /// The exception's type, message and stack trace, then the same for each inner exception.
        /// </summary>
        public static string BuildExceptionMessage(Exception exception)
        {
            StringBuilder message = new StringBuilder();
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                if (current != exception)
                {
                    message.AppendLine("Inner exception:");
                }
                message.AppendLine(current.GetType().FullName + ": " + current.Message);
                message.AppendLine(current.StackTrace);
            }
            return message.ToString();
        }
    }
}
