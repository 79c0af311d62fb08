/*
 * Appends timestamped log lines to a file through a family of Debug, Info, Warning and Error
 * overloads. Each overload turns its arguments into text, with string.Format for message
 * templates, ExceptionText for exceptions or ObjectText for objects, and passes it with its level
 * name to Write. One lock guards both the writes and the swapping of the writer in Initialize and
 * DeInitialize, so a line is never written to a writer while it is being closed.
 */
using System;
using System.IO;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    /// <summary>
    /// Writes one line per call, with time, level and message, to the file opened by Initialize.
    /// Before Initialize and after DeInitialize calls record nothing. Calls may come from any thread.
    /// </summary>
    public class Log
    {
        #region Private members

        private readonly object Lock = new object();

        private StreamWriter Writer;

        #endregion

        #region Member Methods 
        public void Initialize(string logFilename)
        {
            lock (Lock)
            {
                // Append creates a missing file and writes at its end, ReadWrite sharing lets
                // other readers and writers open it meanwhile, and AutoFlush puts every line in
                // the file straight away.
                Writer = new StreamWriter(new FileStream(logFilename, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
        }

        public void DeInitialize()
        {
            lock (Lock)
            {
                Writer?.Dispose();
                // With the writer null, Write does nothing through its null-conditional call.
                Writer = null;
            }
        }

        public void Debug(string message)
        {
            Write("Debug", message);
        }

        public void Debug(Exception ex)
        {
            Write("Debug", ExceptionText(ex));
        }

        public void Debug(object debugObject, Type type)
        {
            Write("Debug", ObjectText(debugObject, type));
        }

        /// <summary>
        /// Formatting happens before the lock is taken, and a template with more placeholders than
        /// parameters throws FormatException.
        /// </summary>
        public void Debug(string message, params object[] parameters)
        {
            Write("Debug", string.Format(message, parameters));
        }

        public void Info(string message)
        {
            Write("Info", message);
        }

        public void Info(object obj, Type type)
        {
            Write("Info", ObjectText(obj, type));
        }

        public void Info(string message, params object[] parameters)
        {
            Write("Info", string.Format(message, parameters));
        }

        public void Warning(string message)
        {
            Write("Warning", message);
        }

        public void Warning(string message, params object[] parameters)
        {
            Write("Warning", string.Format(message, parameters));
        }

        public void Warning(Exception ex)
        {
            Write("Warning", ExceptionText(ex));
        }

        /// <summary>
        /// The formatted message comes first, then a space and the exception text.
        /// </summary>
        public void Warning(Exception ex, string message, params object[] parameters)
        {
            Write("Warning", string.Format(message, parameters) + " " + ExceptionText(ex));
        }

        public void Warning(string message, Exception ex)
        {
            Write("Warning", message + " " + ExceptionText(ex));
        }

        public void Error(string message)
        {
            Write("Error", message);
        }

        public void Error(string message, params object[] parameters)
        {
            Write("Error", string.Format(message, parameters));
        }

        public void Error(Exception ex)
        {
            Write("Error", ExceptionText(ex));
        }

        public void Error(Exception ex, string message, params object[] parameters)
        {
            Write("Error", string.Format(message, parameters) + " " + ExceptionText(ex));
        }

        public void Error(string message, Exception ex)
        {
            Write("Error", message + " " + ExceptionText(ex));
        }
        #endregion

        #region Functions
        private static string ExceptionText(Exception ex)
        {
            // Only the type name and message are kept, so stack trace and inner exceptions are
            // lost; e.g. "IOException: " followed by the message.
            return ex.GetType().Name + ": " + ex.Message;
        }

        private static string ObjectText(object obj, Type type)
        {
            // The object is concatenated as text, so a null object leaves only the type name and
            // colon.
            return type.Name + ": " + obj;
        }

        private void Write(string level, string text)
        {
            lock (Lock)
            {
                // The timestamp is local time with milliseconds, followed by the level in
                // brackets, e.g. "[Warning]".
                Writer?.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, text);
            }
        }
        #endregion
    }
}
