/*
 * Writes tagged messages to an NLog logger named by the source, picking the NLog level from the
 * log type unless a numeric level is passed in. The simpler overloads all funnel into the one that
 * takes a level.
 */
using System;
using NLog;

namespace ixvatro.component
{
    /// <summary>
    /// 日志帮助：按来源名写入 NLog
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 日志类型。Error 与 ERROR 两种写法都有调用者，记为同一级别。
        /// </summary>
        public enum LogType
        {
            Error,
            ERROR,
            INFO,
            REQUEST,
            Warn
        }

        /// <summary>
        /// 写日志，级别由日志类型决定
        /// </summary>
        public static void WriterLog(LogType logType, string source, string message)
        {
            // LevelOf supplies the ordinal, so callers never pass a level number themselves.
            WriterLog(logType, source, message, LevelOf(logType));
        }

        /// <summary>
        /// 写日志，level 为 NLog 级别序号（0 Trace … 3 Warn, 4 Error, 5 Fatal）
        /// </summary>
        public static void WriterLog(LogType logType, string source, string message, int level)
        {
            // The type is written in brackets before the text, so INFO with "started" is logged as
            // "[INFO] started".
            LogManager.GetLogger(source).Log(LogLevel.FromOrdinal(level), "[" + logType + "] " + message);
        }

        /// <summary>
        /// 写带用户名的日志
        /// </summary>
        public static void WriterLog(LogType logType, string user, string source, string message)
        {
            // The user goes in front of the message, so user "u1" and message "m" log "[INFO] u1:
            // m" for INFO. The user comes before source here, unlike the other overloads.
            WriterLog(logType, source, user + ": " + message);
        }

        /// <summary>
        /// 异常的类型、消息和堆栈（含内部异常）
        /// </summary>
        public static string Format(Exception ex)
        {
            return ex.ToString();
        }

        /// <summary>
        /// Both spellings of Error map to Error and Warn maps to Warn. INFO, REQUEST and any other
        /// type fall through to Info.
        /// </summary>
        private static int LevelOf(LogType logType)
        {
            switch (logType)
            {
                case LogType.Error:
                case LogType.ERROR:
                    return LogLevel.Error.Ordinal;
                case LogType.Warn:
                    return LogLevel.Warn.Ordinal;
                default:
                    return LogLevel.Info.Ordinal;
            }
        }
    }
}
