/*
 * Appends timestamped lines to one text file per local day under the site's log folder.
 */
using System;
using System.IO;
using System.Web;

namespace CFTool
{
    public static class Logging
    {
        static readonly object locker = new object();

        //写入 log/<yyyyMMdd>.txt
        public static void WriteLog(string msg)
        {
            // The lock serializes writes within this process, so concurrent requests do not
            // interleave lines in the same file.
            lock (locker)
            {
                string dir = Path.Combine(HttpRuntime.AppDomainAppPath, "log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
            }
        }
    }
}
