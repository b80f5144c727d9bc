using System;
using System.Collections;
using System.IO;

namespace Operation
{
    /// <summary> 日志: appends lines to text files in a Log folder beside the program </summary>
    public class Log
    {
        #region 字段

        private static readonly Log ins = new Log();

        /// <summary> The poll worker, the reply thread and the timeout timer all log </summary>
        private readonly Object lockLog = new object();

        public enum LogType { TEST, INSTANT }

        #endregion

        #region 方法

        public static Log GetIns()
        {
            return ins;
        }

        /// <summary> 写错误日志: the exception's Source and Message, to Log/Folder/File.txt (Error.txt by default) </summary>
        public void WriteErrorLog(Exception ex, LogType logType, string Folder = "", string FileName = "")
        {
            WriteLines(new ArrayList { string.Format("{0} {1}", ex.Source, ex.Message) }, logType, Folder, FileName == "" ? "Error" : FileName);
        }

        /// <summary> 写说明日志: each line of Lines, to Log/Folder/File.txt (Readme.txt by default) </summary>
        public void WriteReadmeLog(ArrayList Lines, LogType logType, string Folder = "", string FileName = "")
        {
            WriteLines(Lines, logType, Folder, FileName == "" ? "Readme" : FileName);
        }

        private void WriteLines(ArrayList Lines, LogType logType, string Folder, string FileName)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Log", Folder);
            lock (lockLog)
            {
                Directory.CreateDirectory(folder);
                using (StreamWriter writer = File.AppendText(Path.Combine(folder, FileName + ".txt")))
                {
                    foreach (object line in Lines)
                    {
                        writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, logType, line);
                    }
                }
            }
        }

        #endregion
    }
}
