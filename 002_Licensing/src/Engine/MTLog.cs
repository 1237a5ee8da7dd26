using System;
using System.IO;

namespace Engine.MultiThreading.Common
{
    /// <summary>
    /// The program's log: AppName.log in the AppName folder of the user's application data.
    /// </summary>
    public static class MTLog
    {
        private static readonly object syncRoot = new object();
        private static StreamWriter writer = null;

        public static string AppName { get; set; }

        public static string FileName
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName), AppName + ".log");
            }
        }

        public static void Init()
        {
            lock (syncRoot)
            {
                if (writer == null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                    writer = new StreamWriter(FileName, true);
                    writer.AutoFlush = true;
                }
            }
        }

        public static void Message(string message)
        {
            lock (syncRoot)
            {
                if (writer != null)
                {
                    writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, message);
                }
            }
        }

        public static void Exception(Exception ex)
        {
            if (ex != null)
            {
                Message(string.Format("{0}: {1}{2}{3}", ex.GetType(), ex.Message, Environment.NewLine, ex.StackTrace));
            }
        }

        public static void Close()
        {
            lock (syncRoot)
            {
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
            }
        }
    }
}
