using System;

namespace MelsaRa.Defrag.Launcher.WinApp.Configuration
{
    /// <summary>
    /// Every method here has an empty body. Calls accept any arguments, including null, and record
    /// nothing, so logging through this type has no effect.
    /// </summary>
    public class Log
    {
        #region Member Methods 
        public void Initialize(string message)
        {
        }

        public void DeInitialize()
        {
        }

        public void Debug(string message)
        {
        }

        public void Debug(Exception ex)
        {
        }

        public void Debug(object debugObject, Type type)
        {
        }

        public void Debug(string message, params object[] parameters)
        {
        }

        public void Info(string message)
        {
        }

        public void Info(object obj, Type type)
        {
        }

        public void Info(string message, params object[] parameters)
        {
        }

        public void Warning(string message)
        {
        }

        public void Warning(string message, params object[] parameters)
        {
        }

        public void Warning(Exception ex)
        {
        }

        public void Warning(Exception ex, string message, params object[] parameters)
        {
        }

        public void Warning(string message, Exception ex)
        {
        }

        public void Error(string message)
        {
        }

        public void Error(string message, params object[] parameters)
        {
        }

        public void Error(Exception ex)
        {
        }

        public void Error(Exception ex, string message, params object[] parameters)
        {
        }

        public void Error(string message, Exception ex)
        {
        }
        #endregion
    }
}
