using System;
using System.IO;
using MelneVik;

namespace YouBook
{
    internal static class Utils
    {
        /// <summary>
        /// Reports an error: appends one dated line to error.log beside the Books folder.
        /// </summary>
        internal static void ReportError(string title, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}", DateTime.Now, title, message.Replace("\r\n", " "));
            lock (typeof(Utils))
            {
                File.AppendAllText(LocalManage.Path_base + "error.log", line + Environment.NewLine);
            }
        }
    }
}
