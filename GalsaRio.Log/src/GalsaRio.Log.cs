/*
 * Static logging facade over NLog. Each write builds a prefix from the thread name and the calling
 * Class.Method, which it finds by walking the stack past Logger and LoggerExtensions frames. It
 * then runs the text through SanitizeMessage, writes it at its level and records it in a
 * per-thread list of recent messages that DumpLastMessages prints. The NLog logger is set up on
 * first use of Log: CreateLogger locates and loads a config file, then SetCustomLogPath assigns
 * fLog, adjusts file targets and writes an environment banner at Trace. SetLogDetailsLevel
 * switches levels at runtime, and GetExceptionDetails expands exception chains for LogE.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using NLog.LayoutRenderers;
using Autofac;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using GalsaRio.Log.Exceptions;

namespace GalsaRio.Log
{
    public static class Constants
    {
        public static string EventLogSource = "";
        public const string PROFILE_SUBDIR_LOG = "Logs";

        public const string CMD_LINE_LOG_PATH = "LogPath";
    }

    /// <summary>
    /// Picked through SetLogDetailsLevel: Production turns Trace, Debug and Info off on every rule,
    /// Normal turns Info back on, and Debug turns all three on; Warn, Error and Fatal are never
    /// changed.
    /// </summary>
    public enum LoggerLevel
    {
        Production,
        Normal,
        Debug,
    }

    public partial class Logger
    {
        /// <summary>
        /// Keeps the 10 newest messages per thread name: a new name starts a list holding the
        /// message, and when a list reaches 11 its oldest entry is dropped. Threads that share a
        /// name share one list.
        /// </summary>
        private static void AddToLastMessages(string threadName, string message)
        {
            // Same lock as DumpLastMessages, so a dump never sees a list halfway through a change.
            lock (oLockLastMessages)
            {
                if (!fLastMessages.ContainsKey(threadName))
                {
                    fLastMessages.Add(threadName, new List<string>(new string[] { message }));
                    return;
                }

                List<string> lastThreadMessages = fLastMessages[threadName];

                lastThreadMessages.Add(message);
                if (lastThreadMessages.Count > 10)
                {
                    lastThreadMessages.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Writes at Debug behind the current Prefix; because Prefix takes the method from the
        /// stack past Logger frames, it names the code that called DumpLastMessages.
        /// </summary>
        private static void DumpMessage(string msg)
        {
            Log.Debug(Prefix + msg);
        }

        /// <summary>
        /// Prints every thread's recent messages between caret banners, each list under a dashed
        /// header with the thread name. The lock is held throughout, so threads logging meanwhile
        /// wait in AddToLastMessages. The output is lost when Debug is off, as it is after
        /// SetLogDetailsLevel with Production or Normal.
        /// </summary>
        public static void DumpLastMessages()
        {
            lock (oLockLastMessages)
            {
                DumpMessage("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");

                foreach (KeyValuePair<string, List<string>> kvp in fLastMessages)
                {
                    DumpMessage(string.Format("------ {0} ---------------------------------------------", kvp.Key));
                    foreach (string m in kvp.Value)
                    {
                        DumpMessage(m);
                    }
                }

                DumpMessage("^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
            }
        }
        /// <summary>
        /// Returns a Microsoft.Extensions.Logging logger from the shared factory; its output goes
        /// to NLog directly, without this class's thread and method prefix or its recent-message
        /// record.
        /// </summary>
        public static ILogger<T> GetLogger<T>() where T : class
        {
            return LoggerFactory.CreateLogger<T>();
        }

        static Object oLockLastMessages = new Object();
        /// <summary>
        /// Maps a thread name to its newest messages, oldest first, at most 10 each; it is read and
        /// changed only under oLockLastMessages.
        /// </summary>
        static Dictionary<string, List<string>> fLastMessages = new Dictionary<string, List<string>>();

        /// <summary>
        /// These switch the two parts of the prefix; with both on and the default Separator, a line
        /// starts like "Worker_7: OrderService.Save: ".
        /// </summary>
        public static bool IsAddThreadName = true;
        public static bool IsAddMethodName = true;
        public static string Separator = ": ";

        private static ILoggerFactory fLoggerFactory = null;

        /// <summary>
        /// The factory of Microsoft.Extensions.Logging loggers, routed to NLog; created on first use.
        /// </summary>
        public static ILoggerFactory LoggerFactory
        {
            get { return fLoggerFactory ?? (fLoggerFactory = new NLogLoggerFactory()); }
        }

        /// <summary>
        /// Assigned by SetCustomLogPath. LogFileName, WriteInitInfo and ProcessExit read it
        /// directly, so they need it set first, while the Log property creates it on demand.
        /// </summary>
        private static NLog.Logger fLog = null;

        private static NLog.Logger Log
        {
            get
            {
                if (fLog is null)
                {
                    CreateLogger();
                }

                return fLog;
            }
        }

        /// <summary>
        /// Class.Method of the caller; read from within OrderService.Save, for example, it gives
        /// "OrderService.Save".
        /// </summary>
        public static string MethodName
        {
            get { return GetMethodName(null); }
        }

        /// <summary>
        /// Skips frames whose method is declared on Logger or LoggerExtensions and takes the first
        /// other frame. A senderType replaces only the class part and the method still comes from
        /// that frame, so a base-class method Save run on a DerivedService instance through an
        /// extension call shows "DerivedService.Save".
        /// </summary>
        private static string GetMethodName(Type senderType)
        {
            StackTrace stackTrace = new StackTrace();
            StackFrame stackFrame = null;
            MethodBase callingMethodInfo = null;

            int i = 0;
            // If all frames belong to the two skipped types, the loop ends on the last frame and
            // that frame is reported.
            for (; i < stackTrace.FrameCount; i++)
            {
                stackFrame = stackTrace.GetFrame(i);
                callingMethodInfo = stackFrame.GetMethod();
                if (callingMethodInfo.DeclaringType.Equals(typeof(Log.Logger)) || callingMethodInfo.DeclaringType.Equals(typeof(Log.LoggerExtensions)))
                {
                    continue;
                }

                break;
            }

            string callingClass = senderType != null
                                  ? senderType.Name
                                  : callingMethodInfo != null
                                    ? callingMethodInfo.DeclaringType.Name
                                    : "!!! Unknown !!!";

            return callingClass + "." + (callingMethodInfo != null ? callingMethodInfo.Name : "!!! Unknown !!!");
        }

        /// <summary>
        /// The thread's own name, or "Thread_" plus its managed id when unnamed, e.g. "Thread_12".
        /// It keys the recent-message lists and feeds the thread-name-id layout renderer.
        /// </summary>
        internal static string ThreadName
        {
            get
            {
                string th_name = Thread.CurrentThread.Name;
                if (string.IsNullOrEmpty(th_name))
                {
                    th_name = "Thread_" + Thread.CurrentThread.ManagedThreadId.ToString();
                }
                return th_name;
            }
        }

        private static string Prefix
        {
            get
            {
                return (IsAddThreadName ? ThreadName + Separator : "") +
                       (IsAddMethodName ? MethodName + Separator : "");
            }
        }

        /// <summary>
        /// A null senderType falls back to Prefix, so class and method both come from the stack.
        /// </summary>
        private static string GetPrefix(Type senderType)
        {
            if (senderType is null)
            {
                return Prefix;
            }

            return (IsAddThreadName ? ThreadName + Separator : "") +
                   (IsAddMethodName ? GetMethodName(senderType) + Separator : "");
        }

        /// <summary>
        /// Names the current thread prefix plus "_" plus its managed id, adding the underscore only
        /// when it is missing: "Worker" and "Worker_" on thread 7 both give "Worker_7". A null
        /// prefix throws before the try is reached.
        /// </summary>
        public static void SetCurrentThreadName(string prefix)
        {
            string th_name = prefix;
            if (!th_name.EndsWith("_"))
            {
                th_name += "_";
            }
            th_name += Thread.CurrentThread.ManagedThreadId.ToString();

            try
            {
                // An already named thread is left as it is, and a warning with both names is
                // written instead.
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
                {
                    Thread.CurrentThread.Name = th_name;
                }
                else
                {
                    Warn(" ***** Thread cannot be renamed! Current name - {0}, New name - {1}",
                         Thread.CurrentThread.Name,
                         th_name);
                }
            }
            catch (Exception ex)
            {
                // Warns only if the thread did not end up with the wanted name; Warn(string,
                // Exception, ...) appends the exception type and text to the message.
                if (Thread.CurrentThread.Name != th_name)
                {
                    Warn("Thread cannot be renamed! Current name - {0}, New name - {1}", ex, Thread.CurrentThread.Name, th_name);
                }
            }
        } // SetCurrentThreadName

        /// <summary>
        /// Reads the name of the first FileTarget in the configuration. Further FileTargets are
        /// ignored. The name is empty when there is none.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                // Needs a loaded configuration and fLog already assigned.
                FileTarget fileTarget = (FileTarget)NLog.LogManager.Configuration.AllTargets.
                                                                                   FirstOrDefault(t => t is FileTarget);
                fLog.Trace("fileTarget - {0}, fileName", fileTarget, fileTarget != null ? fileTarget.FileName : "<NULL>");

                // NLog fills FixedText only for a layout without renderers, and FileName is
                // expected to be a SimpleLayout.
                string logFilename = fileTarget != null ? (fileTarget.FileName as SimpleLayout).FixedText : "";
                fLog.Trace("logFilename - {0}", logFilename);

                return logFilename;
            }
        } // LogFileName

        /// <summary>
        /// Config file order is the FindNLogConfigFile result, else NLog.config in this assembly's
        /// folder; when neither exists, no configuration is assigned here.
        /// </summary>
        private static void CreateLogger()
        {
            try
            {
                string nLogConfigFile = FindNLogConfigFile();
                if (string.IsNullOrEmpty(nLogConfigFile) || !File.Exists(nLogConfigFile))
                {
                    string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    nLogConfigFile = Path.Combine(path, "NLog.config");
                }

                if (File.Exists(nLogConfigFile))
                {
                    NLog.LogManager.Configuration = new XmlLoggingConfiguration(nLogConfigFile, true);
                }
            }
            catch (Exception) { }

            // Runs even when loading failed, because it is what assigns fLog; the swallowed errors
            // above let Log still return a logger.
            SetCustomLogPath(null);
        }

        /// <summary>
        /// Assigns fLog, turns off DeleteOldFileOnStartup on every FileTarget and, for a non-empty
        /// path, moves each target's file and archive into that path, then writes the WriteInitInfo
        /// banner. Both layouts keep what follows the file name's directory: file "logs/app.log",
        /// archive "logs/old/app.{#}.log" and path "D:\L" give "D:\L\app.log" and
        /// "D:\L\old/app.{#}.log".
        /// </summary>
        public static void SetCustomLogPath(string customLogPath)
        {
            try
            {
                fLog = NLog.LogManager.GetCurrentClassLogger();

                var fileTargets = from t in NLog.LogManager.Configuration.AllTargets
                                  where t is FileTarget
                                  select (FileTarget)t;
                foreach (var fTarget in fileTargets)
                {
                    // A failure on one target, such as a layout that is not a SimpleLayout when a
                    // custom path is given, is logged and the remaining targets are still
                    // processed.
                    try
                    {
                        fTarget.DeleteOldFileOnStartup = false;
                        if (!string.IsNullOrEmpty(customLogPath))
                        {
                            string fileName = (fTarget.FileName as SimpleLayout).Text;
                            // The archive name is cut at the length of the file name's directory,
                            // so it is expected to begin with that same directory.
                            string archFileName = (fTarget.ArchiveFileName as SimpleLayout).Text;

                            string subpath = Path.GetDirectoryName(fileName);
                            fTarget.FileName = Layout.FromString(Path.Combine(customLogPath, fileName.Substring(subpath.Length + 1)));
                            fTarget.ArchiveFileName = Layout.FromString(Path.Combine(customLogPath, archFileName.Substring(subpath.Length + 1)));
                        }
                    }
                    catch (Exception ex)
                    {
                        // An empty message makes LogE write only the exception details.
                        LogE("", ex);
                    }
                } // foreach

                WriteInitInfo();
            }
            catch (Exception ex)
            {
                // Before fLog is assigned there is nowhere to log, so such a failure passes
                // silently.
                if (fLog != null) LogE("", ex);
            }
        }

        /// <summary>
        /// Tries "&lt;assembly path&gt;.NLog", e.g. "C:\App\Lib.dll.NLog", for this assembly, then
        /// the entry assembly, then the assembly of each call-stack frame from the innermost
        /// outward, stopping at the first that exists. The last candidate is returned even if it is
        /// missing, or null when an exception occurs before any candidate is built; CreateLogger
        /// checks existence again.
        /// </summary>
        private static string FindNLogConfigFile()
        {
            string nLogConfigFile = null;

            try
            {
                string location = Assembly.GetExecutingAssembly().Location;

                nLogConfigFile = location + ".NLog";

                if (!File.Exists(nLogConfigFile))
                {
                    // Without an entry assembly, location is null and the candidate is just
                    // ".NLog".
                    location = Assembly.GetEntryAssembly()?.Location;

                    nLogConfigFile = location + ".NLog";
                }

                if (!File.Exists(nLogConfigFile))
                {
                    StackTrace stackTrace = new StackTrace();
                    List<string> processedAssemblies = new List<string>();

                    for (int i = 0; i < stackTrace.FrameCount; i++)
                    {
                        StackFrame stackFrame = stackTrace.GetFrame(i);
                        MethodBase callingMethodInfo = stackFrame.GetMethod();
                        Assembly callingClassAssembly = callingMethodInfo.DeclaringType.Assembly;
                        if (processedAssemblies.Contains(callingClassAssembly.FullName))
                        {
                            continue;
                        }

                        location = callingClassAssembly.Location;
                        nLogConfigFile = location + ".NLog";
                        if (File.Exists(nLogConfigFile))
                        {
                            break;
                        }

                    } // for - StackTrace
                }
            }
            catch (Exception)
            {
            }

            return nLogConfigFile;
        }

        private static void WriteInitInfo()
        {
            string cmdLine = Environment.CommandLine.ToString();

            fLog.Trace("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            fLog.Trace(".NET Version: {0}", Environment.Version.ToString());
            fLog.Trace("OS Version: {0}", Environment.OSVersion.ToString());
            // set by Outlook - need to speed up
            if (!cmdLine.ToLower().Contains(@"\outlook.exe -embedding"))
            {
                fLog.Trace("OS Name: {0}", SystemInfo);
            }
            fLog.Trace("OS x64: {0}", Environment.Is64BitOperatingSystem);
            fLog.Trace("Process x64: {0}", Environment.Is64BitProcess);
            fLog.Trace("Machine Name: {0}", Environment.MachineName);
            fLog.Trace("User Name: {0}", Environment.UserName);
            fLog.Trace("User DomainName: {0}", Environment.UserDomainName);
            fLog.Trace("Command: {0}", Environment.CommandLine.ToString());

            Assembly assembly = Assembly.GetEntryAssembly();
            if (assembly == null)
            {
                assembly = Assembly.GetCallingAssembly();
            }
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }

            string name = "<Unknown>";
            string version = "<Unknown>";
            if (assembly != null)
            {
                name = assembly.GetName().Name;
                try
                {
                    version = assembly.GetName().Version.ToString(4);
                }
                catch
                {
                    version = assembly.GetName().Version.ToString();
                }
            }
            fLog.Trace("Executable Version: Name - {0}, Version - {1}", name, version);

            fLog.Trace("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        } // WriteInitInfo

        /// <summary>
        /// The banners and the change notice go out at Warn, which none of the three levels
        /// switches off, so they remain visible.
        /// </summary>
        public static void SetLogDetailsLevel(LoggerLevel level)
        {
            LogW("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            LogW("Changing LogDetailsLevel to: {0}", level.ToString());
            try
            {
                NLog.Config.LoggingConfiguration config = NLog.LogManager.Configuration;

                // Any value other than Production and Normal takes the Debug branch.
                switch (level)
                {
                    case LoggerLevel.Production:
                        foreach (var rule in NLog.LogManager.Configuration.LoggingRules)
                        {
                            rule.DisableLoggingForLevel(NLog.LogLevel.Trace);
                            rule.DisableLoggingForLevel(NLog.LogLevel.Debug);
                            rule.DisableLoggingForLevel(NLog.LogLevel.Info);
                        }
                        break;

                    case LoggerLevel.Normal:
                        foreach (var rule in NLog.LogManager.Configuration.LoggingRules)
                        {
                            rule.DisableLoggingForLevel(NLog.LogLevel.Trace);
                            rule.DisableLoggingForLevel(NLog.LogLevel.Debug);
                            rule.EnableLoggingForLevel(NLog.LogLevel.Info);
                        }
                        break;

                    default: // Debug
                        foreach (var rule in NLog.LogManager.Configuration.LoggingRules)
                        {
                            rule.EnableLoggingForLevel(NLog.LogLevel.Trace);
                            rule.EnableLoggingForLevel(NLog.LogLevel.Debug);
                            rule.EnableLoggingForLevel(NLog.LogLevel.Info);
                        }
                        break;
                }

                // Loggers created earlier keep their old level filters until this call applies the
                // changed rules to them.
                NLog.LogManager.ReconfigExistingLoggers();

                // The banner is written at Trace, so after Production or Normal it is filtered
                // out.
                WriteInitInfo();
            }
            catch (Exception ex)
            {
                LogE(ex);
            }
            LogW("+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++");
        } // SetLogDetailsLevel

        /// <summary>
        /// Uses fLog directly, so logging must already be set up; both lines are Trace and appear
        /// only when Trace is enabled.
        /// </summary>
        public static void ProcessExit()
        {
            fLog.Trace("------------ APPLICATION EXIT ---------------------------------------");
            fLog.Trace("---------------------------------------------------------------------");
        } // ProcessExit

        /// <summary>
        /// Returns the Caption of the first Win32_OperatingSystem object from a WMI query, plus the
        /// service pack text when present. Each read runs the query again; on failure the error is
        /// logged and an empty string is returned.
        /// </summary>
        public static string SystemInfo
        {
            get
            {
                try
                {
                    var name = (from x in new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get().OfType<ManagementObject>()
                                select x.GetPropertyValue("Caption")).FirstOrDefault();
                    string osInfo = (name != null ? name.ToString() : "");
                    if (!string.IsNullOrEmpty(Environment.OSVersion.ServicePack))
                    {
                        osInfo += " " + Environment.OSVersion.ServicePack;
                    }
                    return osInfo;
                }
                catch (Exception ex)
                {
                    LogE("", ex);
                }
                return "";
            }
        } // SystemInfo

        /// <summary>
        /// For example, "Microsoft Windows 7 Professional Service Pack 1" becomes "MS Win 7
        /// Professional SP 1".
        /// </summary>
        public static string SystemInfoShortened
        {
            get
            {
                return SystemInfo.Replace("Microsoft", "MS")
                                 .Replace("Windows", "Win")
                                 .Replace("Service Pack", "SP");
            }
        }

        /// <summary>
        /// Formats msg with arg; if that throws, as with "a {1}" and only "x", msg stays raw with
        /// the arguments appended, joined by "; ", giving "a {1}x". The result is then cleaned of
        /// control characters and repeated blanks and capped in length. Any later failure is logged
        /// at Error and yields an empty string.
        /// </summary>
        public static string SanitizeMessage(string msg, params object[] arg)
        {
            try
            {
                string _message = msg;

                try
                {
                    _message = string.Format(msg, arg);
                }
                catch
                {
                    _message += string.Join("; ", arg);
                }

                // Удаление недопустимых символов из сообщения для NLog
                var invalidCharsRegexBuilder = new StringBuilder();

                // Collects every character below 32 except tab, LF and CR into a regex class; each
                // run of them becomes one "?", so "a\0\0b" gives "a?b".
                for (char c = (char)0; c < (char)32; c++)
                {
                    if (c != 9 && c != 10 && c != 13)
                    {
                        invalidCharsRegexBuilder.Append(c);
                    }
                }

                _message = Regex.Replace(_message, "[" + invalidCharsRegexBuilder + "]+", "?");

                // Удаление наборов пустых строк
                _message = Regex.Replace(_message, @"[\r\n]{2,}", "\n\n");
                // The step above turns any run of two or more CR/LF characters, a single "\r\n"
                // included, into "\n\n"; here three or more tabs shrink to two.
                _message = Regex.Replace(_message, @"\t{2,}", "\t\t");

                // Text carrying the marker that GetExceptionDetails adds may keep 100000
                // characters, and any other text 20000.
                int msgSize = _message.IndexOf("StackTrace:") != -1
                                  ? 100000
                                  : 20000;


                // Singleline lets "." match newlines, so the match is simply the first msgSize
                // characters, or the whole text if it is shorter.
                return Regex.Match(_message,
                                   ".{0," + msgSize.ToString() + "}",
                                   RegexOptions.Singleline).Value;
            }
            catch (Exception ex)
            {
                // Writes the raw msg with braces escaped, the arguments with null shown as
                // "<null>", and the exception, without a prefix.
                Log.Error(msg.Replace("{", @"\{").Replace("}", @"\}") + "\r\n" + string.Join("; ",
                                arg.ToList().ConvertAll(a => { return (a != null ? a.ToString() : "<null>"); })) +
                                "\r\n" + GetExceptionDetails(ex));
            }
            return "";
        } // SanitizeMessage

        public static void Error(string msg, params object[] arg)
        {
            // This call resolves to LogE(Type, string, ...) with no arguments, so the formatted
            // text is formatted again: single braces make that pass fail and stay as they are,
            // while doubled braces collapse.
            LogE(null, SanitizeMessage(msg, arg));
        }

        public static void LogE(string msg, params object[] arg)
        {
            LogE(null, SanitizeMessage(msg, arg));
        }

        public static void LogE(Type senderType, string msg, params object[] arg)
        {
            LogE(senderType, msg, null, arg);
        }

        public static void Error(Exception ex, string msg, params object[] arg)
        {
            LogE(null, msg, ex, arg);
        }

        public static void LogE(string msg, Exception ex, params object[] arg)
        {
            LogE(null, msg, ex, arg);
        }

        public static void Error(Exception ex)
        {
            LogE(null, "", ex);
        }

        public static void LogE(Exception ex)
        {
            LogE(null, "", ex);
        }

        /// <summary>
        /// These exception kinds are written at Warn instead of Error and reduced by
        /// GetExceptionDetails to one line without a stack trace. A null exception matches none of
        /// them, so a message-only LogE goes to Error.
        /// </summary>
        private static bool IsWarningOrError(Exception ex)
        {
            return ex is ThreadAbortException ||
                   ex is WarningException ||
                   ex is WebException;
        }

        /// <summary>
        /// Writes the prefixed, sanitized message when there is one, then the prefixed exception
        /// details as a separate entry, both at Warn for IsWarningOrError types and at Error
        /// otherwise. Only the message goes into the recent-message list.
        /// </summary>
        public static void LogE(Type senderType, string msg, Exception ex, params object[] arg)
        {
            string prefix = GetPrefix(senderType);

            string msgAndExDetails = "";

            if (!string.IsNullOrEmpty(msg))
            {
                string errMessage = prefix + SanitizeMessage(msg, arg);
                msgAndExDetails = errMessage;

                if (IsWarningOrError(ex))
                {
                    Log.Warn(errMessage);
                }
                else
                {
                    Log.Error(errMessage);
                }
                AddToLastMessages(ThreadName, errMessage);
            }

            if (ex != null)
            {
                string exDetails = prefix + GetExceptionDetails(ex);
                msgAndExDetails += (!string.IsNullOrEmpty(msgAndExDetails) ? "\r\n" : "") + exDetails;

                if (IsWarningOrError(ex))
                {
                    Log.Warn(exDetails);
                }
                else
                {
                    Log.Error(exDetails);
                }
            }
        }

        /// <summary>
        /// Warning types give just "Exception: Type: Message.". Any other exception is walked down
        /// its InnerException chain, one entry per level, joined with "\r\n Inner" after " ***** ",
        /// so the second entry reads " InnerException: IOException: ...".
        /// </summary>
        public static string GetExceptionDetails(Exception ex)
        {
            string exDetails = "";

            if (IsWarningOrError(ex))
            {
                exDetails = string.Format("Exception: {0}: {1}.", ex.GetType().Name, ex.Message);
            }
            else
            {
                List<string> exDetailsList = new List<string>();

                Exception exception = ex;

                while (exception != null)
                {
                    // Wrapper types and the bare Exception add only type and message; a top-level
                    // WebException never gets here, because IsWarningOrError takes it first.
                    if (exception is TargetInvocationException ||
                        exception is WebException ||
                        exception.GetType().Equals(typeof(Exception)))
                    {
                        string exceptionDetails = string.Format("Exception: {0}: {1}",
                                                                exception.GetType().Name,
                                                                exception.Message);

                        exDetailsList.Add(exceptionDetails);
                        exception = exception.InnerException;
                        continue;
                    }

                    string exDetailsStr = string.Format("Exception: {0}: {1}",
                                                        exception.GetType().Name,
                                                        exception.Message);

                    if (exception is IOException)
                    {
                        IOException ioException = exception as IOException;
                        try
                        {
                            // HResult is read by reflection and printed in hex, then decimal, e.g.
                            // -1 as "FFFFFFFF (-1)"; a null value prints as 0.
                            PropertyInfo pi = ioException.GetType().GetProperty("HResult", BindingFlags.Public | BindingFlags.Instance);
                            if (pi != null)
                            {
                                object hresult = pi.GetValue(ioException, null);
                                exDetailsStr += string.Format("\r\n  HRESULT: {0:X} ({0})", (hresult != null ? hresult : 0));
                            }
                        }
                        catch (Exception excp)
                        {
                            Error(excp);
                        }
                    }

                    if (exception is COMException)
                    {
                        COMException comException = exception as COMException;
                        exDetailsStr += string.Format("\r\n  ErrorCode (HRESULT): {0:X} ({1})",
                                                      comException.ErrorCode, comException.ErrorCode);
                    }
                    else
                    if (exception is WebException)
                    {
                        WebException webException = exception as WebException;
                        WebResponse webResponse = webException.Response;
                        HttpWebResponse httpWebResponse = webResponse as HttpWebResponse;
                        if (httpWebResponse != null)
                        {
                            exDetailsStr += string.Format("\r\n  Status: {0}, ContentType: {1}, ContentLength: {2}, ContentEncoding: {3}, StatusCode: {4}, StatusDesc: {5}",
                                                          webException.Status.ToString(),
                                                          httpWebResponse.ContentType,
                                                          httpWebResponse.ContentLength,
                                                          httpWebResponse.ContentEncoding,
                                                          httpWebResponse.StatusCode,
                                                          httpWebResponse.StatusDescription);
                        }
                        else
                        {
                            exDetailsStr += string.Format("\r\n  Status: {0}, ContentType: {1}, ContentLength: {2}",
                                                          webException.Status.ToString(),
                                                          (webResponse != null ? webResponse.ContentType : "<NULL>"),
                                                          (webResponse != null ? webResponse.ContentLength.ToString() : "<NULL>"));
                        }
                    }

                    // The marker is added even without trace text, and it is what lets
                    // SanitizeMessage keep up to 100000 characters.
                    exDetailsStr += "\r\n  StackTrace:";
                    if (!string.IsNullOrEmpty(exception.StackTrace))
                    {
                        exDetailsStr += "\r\n" + exception.StackTrace;
                    }

                    exDetailsList.Add(exDetailsStr);

                    exception = exception.InnerException;
                }

                exDetails = " ***** " + string.Join("\r\n Inner", exDetailsList);
            }

            return exDetails.Replace("{", @"\{").Replace("}", @"\}");

        } // GetExceptionDetails

        /// <summary>
        /// As with Error(string, ...), the formatted text reaches LogI(Type, string, ...) and is
        /// sanitized a second time with no arguments.
        /// </summary>
        public static void Info(string msg, params object[] arg)
        {
            LogI(null, SanitizeMessage(msg, arg));
        }

        public static void LogI(string msg, params object[] arg)
        {
            LogI(null, SanitizeMessage(msg, arg));
        }

        public static void LogI(Type senderType, string msg, params object[] arg)
        {
            string prefix = GetPrefix(senderType);
            string errMessage = prefix + SanitizeMessage(msg, arg);
            Log.Info(errMessage);
            AddToLastMessages(ThreadName, errMessage);
        }

        /// <summary>
        /// Writes "Type: Message" at Warn, e.g. "TimeoutException: &lt;its message&gt;".
        /// </summary>
        public static void Warn(Exception ex)
        {
            LogW(null, "{0}: {1}", ex.GetType().Name, ex.Message);
        }

        /// <summary>
        /// The exception is appended to msg before arg is applied: "Rename failed {0}" with arg
        /// "T1" and an IOException saying "busy" gives "Rename failed T1: IOException: busy". A
        /// brace in the exception message makes that format fail, which leaves the placeholder in
        /// place and appends the arguments.
        /// </summary>
        public static void Warn(string msg, Exception ex, params object[] arg)
        {
            LogW(null, string.Format("{0}: {1}: {2}", msg, ex.GetType().Name, ex.Message), arg);
        }

        public static void Warn(string msg, params object[] arg)
        {
            LogW(null, msg, arg);
        }

        public static void LogW(string msg, params object[] arg)
        {
            LogW(null, msg, arg);
        }

        public static void LogW(Type senderType, string msg, params object[] arg)
        {
            string prefix = GetPrefix(senderType);
            string errMessage = prefix + SanitizeMessage(msg, arg);
            Log.Warn(errMessage);
            AddToLastMessages(ThreadName, errMessage);
        }

        /// <summary>
        /// Unlike Info and Error, Debug, Trace and Warn pass msg and arg on unformatted, so the
        /// text is sanitized once.
        /// </summary>
        public static void Debug(string msg, params object[] arg)
        {
            LogD(null, msg, arg);
        }

        public static void LogD(string msg, params object[] arg)
        {
            LogD(null, msg, arg);
        }

        public static void LogD(Type senderType, string msg, params object[] arg)
        {
            string prefix = GetPrefix(senderType);
            string errMessage = prefix + SanitizeMessage(msg, arg);
            Log.Debug(errMessage);
            AddToLastMessages(ThreadName, errMessage);
        }

        public static void Trace(string msg, params object[] arg)
        {
            LogT(null, msg, arg);
        }

        public static void LogT(string msg, params object[] arg)
        {
            LogT(null, msg, arg);
        }

        /// <summary>
        /// After the prefixed message, lists one line per stack frame, from the first frame outside
        /// Logger and LoggerExtensions outward, each as "  Namespace.Type.Method (line N) in File".
        /// senderType changes only the prefix, not which frames are listed.
        /// </summary>
        public static void LogT(Type senderType, string msg, params object[] arg)
        {
            string prefix = GetPrefix(senderType);
            string errMessage = prefix + SanitizeMessage(msg, arg);

            List<string> callingMethods = new List<string>();
            StackTrace stackTrace = new StackTrace();
            StackFrame stackFrame = null;
            MethodBase callingMethodInfo = null;

            int i = 0;
            for (; i < stackTrace.FrameCount; i++)
            {
                stackFrame = stackTrace.GetFrame(i);
                callingMethodInfo = stackFrame.GetMethod();
                if (callingMethodInfo.DeclaringType.Equals(typeof(Log.Logger)) || callingMethodInfo.DeclaringType.Equals(typeof(Log.LoggerExtensions)))
                {
                    continue;
                }

                break;
            }
            // Continues from the frame where the first loop stopped, so the caller comes first.
            for (; i < stackTrace.FrameCount; i++)
            {
                stackFrame = stackTrace.GetFrame(i);
                callingMethodInfo = stackFrame.GetMethod();
                callingMethods.Add(string.Format("  {0}.{1} (line {2}) in {3}",
                                                 callingMethodInfo.DeclaringType.FullName,
                                                 callingMethodInfo.Name,
                                                 stackFrame.GetFileLineNumber(),
                                                 stackFrame.GetFileName()));
            }
            errMessage += Environment.NewLine + string.Join(Environment.NewLine, callingMethods);

            Log.Trace(errMessage);
            AddToLastMessages(ThreadName, errMessage);
        }
    }
}
