/*
 * Static wrappers that pass messages to the shared Cobra logger, prefixing each with the caption
 * so this module's entries can be recognised. The logger is fetched once from CobraMain when the
 * class is first used.
 */
using Cobra.Common;
using Cobra.Common.Logging;
using System;

namespace EvroTra.XRechnung.Common.Handler
{

    public class LoggerHandler
    {
        private static readonly ICobraLogger Logger = CobraMain.Logger;
        private static readonly string caption = "E-Rechnung";
        /// <summary>
        /// Writes through Logger.Debug, so info messages end up at the same level as Debug
        /// messages.
        /// </summary>
        public static void Info(string message)
        {
            Logger.Debug($"{caption} | {message}");
        }
        public static void Debug(string message)
        {
            Logger.Debug($"{caption} | {message}");
        }
        public static void Warn(string message)
        {
            Logger.Warn($"{caption} | {message}");
        }
        public static void Error(string message)
        {
            Logger.Error($"{caption} | {message}");
        }
        public static void Exception(string message, Exception exception)
        {
            Logger.Error($"{caption} | {message}", exception);
        }

        public static void Exception(Exception exception)
        {
            // Uses the exception's message as the text; a null exception gives a null message, and
            // that null is passed on.
            Exception(exception?.Message,exception);
        }
    }
}
