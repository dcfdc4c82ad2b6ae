using System;

using System.IO;
using System.Windows.Forms;

namespace TTDotNet.Debug
{
    /// <summary>
    /// Writes either a running session log or a one-shot crash report, each to a new file in the
    /// working folder named after the user and the current time.
    /// </summary>
    public class GameLogger
    {
        FileStream fs;
        StreamWriter sw;
        string path;

        /// <summary>
        /// Constructor for the logger, sets up the file to 
        /// write log information to
        /// </summary>
        public GameLogger()
        {
            SetupLogFile();
        }

        /// <summary>
        /// Constructor that is only used to create a Crash Report
        /// </summary>
        /// <param name="e">Last thrown exception</param>
        public GameLogger(Exception e)
        {
            CreateCrashReport(e);
        }

        /// <summary>
        /// Sets up the file that will hold logging information
        /// for the game
        /// </summary>
        private void SetupLogFile()
        {
            // "HH" is the 24-hour clock, so sessions twelve hours apart get different names.
            path = "./TT3D GameLog - " + Environment.UserName + " - " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log";
            fs = File.Create(path);
            sw = new StreamWriter(fs);
        }

        /// <summary>
        /// Sets up the crash report to have information written to
        /// </summary>
        /// <param name="e">Last thrown exception to contain information from</param>
        private void CreateCrashReport(Exception e)
        {
            path = "./TT3D Crash Report - " + Environment.UserName + " - " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log";
            fs = File.Create(path);
            sw = new StreamWriter(fs);

            sw.WriteLine("TT3D Crashed at : " + DateTime.Now.ToString());

            sw.WriteLine("\r\nException Message:");
            sw.WriteLine(e.Message.ToString());
            sw.WriteLine("\r\nException StackTrace:");
            sw.WriteLine(e.StackTrace.ToString());

            sw.WriteLine("\r\nEnd of Crash Report.");

            // The crash report is closed at once, so WriteLine on this instance fails afterwards.
            CloseFile();
        }

        /// <summary>
        /// Writes a line of text to the file
        /// </summary>
        /// <param name="line">Text to add to the file</param>
        public void WriteLine(string line)
        {
            sw.WriteLine(line);
            // Flushes after every line so the log survives a crash that skips CloseFile.
            sw.Flush();
        }

        /// <summary>
        /// Writes an exception to the log file
        /// </summary>
        /// <param name="e">The exception to be written to the file</param>
        public void WriteException(Exception e)
        {
            sw.WriteLine("\r\n  Failed with error:");
            sw.WriteLine(e.Message.ToString());
            sw.WriteLine("With stack trace:");
            sw.WriteLine(e.StackTrace);
            sw.Flush();
        }

        /// <summary>
        /// Closes the file that is currently being written to
        /// </summary>
        public void CloseFile()
        {
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// Deletes the file that has been generated for the logger
        /// </summary>
        public void CloseAndDelete()
        {
            // Closing the FileStream directly drops any text still buffered in the writer; the
            // file is deleted anyway.
            fs.Close();
            File.Delete(path);
        }
    }
}
