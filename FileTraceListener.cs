/*
 * A TextWriterTraceListener that writes to a timestamped log file in a folder, registers itself in
 * Trace.Listeners, and offers static helpers that send messages through Trace filtered by a static
 * TraceLevel. Each instance WriteLine first checks whether the current file was created before
 * today and, if so, closes it and opens a new one; it then drops the message once the file exceeds
 * TraceFileMaxSize megabytes, masks password values, and writes "time;thread;message". Opening a
 * new file first deletes this assembly's log files older than TraceFileMaxDays. The file-name
 * format, level and limits are static and therefore shared by every instance, and errors are
 * swallowed throughout.
 */
namespace TeltaTia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.DirectoryServices;

    /// <summary>
    /// Multithreaded file trace listener
    /// </summary>
    public class FileTraceListener : TextWriterTraceListener
    {
        /// <summary>
        /// 1024 × 1024 bytes; with the default TraceFileMaxSize of 16 the limit is 16,777,216
        /// bytes.
        /// </summary>
        private const long _1MB = 1048576;
        /// <summary>
        /// OpenNewFileLog registers the instance under this name, and lookups by it decide whether
        /// another registration is added.
        /// </summary>
        private const string _listenerName = "FileTraceListener";
        
        private string _folderPath = string.Empty;
        private string _fileName = string.Empty;
        private string _filePath = string.Empty;
        /// <summary>
        /// Starts signalled; CheckForNewFile uses it as a gate around closing and reopening the
        /// file.
        /// </summary>
        private ManualResetEvent _checkForNewFileEvent = new ManualResetEvent(true);

        /// <summary>
        /// Set by the path-taking constructors from the calling assembly's name, e.g.
        /// "MyApp_{0}.log", where {0} becomes a timestamp or "*" for cleanup.
        /// </summary>
        private static string _formatFileName = string.Empty;
        private static TraceLevel _TraceLevel = TraceLevel.Off;
        private static long _TraceFileMaxSize = 16;
        /// <summary>
        /// Age limit in whole days; zero or less turns off deletion of old files.
        /// </summary>
        private static int _TraceFileMaxDays = 5;

        private static string _traceMessageHeader = "DateTime;ThreadId;Message";
        /// <summary>
        /// {1:00} pads the thread id to two digits, so thread 7 is written as "07"; the fields
        /// match the header line above.
        /// </summary>
        private static string _traceMessageFormat = "{0};{1:00};{2}";

        private TraceListener _traceListener;

        /// <summary> 
        /// Constructor
        /// </summary>
        public FileTraceListener()
            : base()
        {
        }

        /// <summary> 
        /// Constructor
        /// </summary>
        public FileTraceListener(string folderPath)
        {
            // GetCallingAssembly is the assembly whose code invoked this constructor, so the log
            // name carries the caller's assembly name.
            _formatFileName = Assembly.GetCallingAssembly().GetName().Name + "_{0}.log";
            OpenNewFileLog(folderPath);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public FileTraceListener(string folderPath, string fileName)
        {
            _formatFileName = Assembly.GetCallingAssembly().GetName().Name + "_{0}.log";
            OpenExistingLogFile(folderPath, fileName);
        }

        /// <summary>
        /// Cleanup runs before the new file is created, so only files from earlier runs or days can
        /// match the deletion pattern.
        /// </summary>
        private void OpenNewFileLog(string folderPath)
        {
            try
            {
                _folderPath = folderPath;

                DeleteOutdatedLogFiles();

                if (!Directory.Exists(_folderPath))
                {
                    Directory.CreateDirectory(_folderPath);
                }

                // The timestamp goes down to milliseconds, so files opened in the same second
                // still get distinct names, and names sort in time order.
                _fileName = string.Format(_formatFileName, DateTime.Now.ToString("yyyyMMdd_HHmmss.fff"));
                _filePath = Path.Combine(_folderPath, _fileName);
                // Opened in append mode, so an existing file of the same name is extended rather
                // than overwritten.
                Writer = new StreamWriter(_filePath, true);

                if (Writer != null)
                {
                    Writer.WriteLine(_traceMessageHeader);
                    // Flushed right away so the header reaches disk before any message.
                    Flush();

                    TraceListener listener = Trace.Listeners[_listenerName];
                    if (listener == null)
                    {
                        // Add returns the new index; the name is assigned afterward so later
                        // lookups by _listenerName find this instance.
                        int i = Trace.Listeners.Add(this);
                        if (i >= 0 && i < Trace.Listeners.Count)
                        {
                            Trace.Listeners[i].Name = _listenerName;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reopens a named log file in append mode; if it does not exist, the given name is dropped
        /// and a new timestamped file is opened in the same folder.
        /// </summary>
        private void OpenExistingLogFile(string folderPath, string fileName)
        {
            try
            {
                _fileName = fileName;
                _filePath = Path.Combine(folderPath, fileName);

                if (!File.Exists(_filePath))
                {
                    OpenNewFileLog(folderPath);
                    return;
                }

                Writer = new StreamWriter(_filePath, true);

                if (Writer != null)
                {
                    TraceListener listener = Trace.Listeners[_listenerName];
                    if (listener == null)
                    {
                        Trace.Listeners.Add(this);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rolls over by calendar day: the creation date is compared at day granularity, so a file
        /// created at 23:59 the day before yields Days = 1 and triggers a new file.
        /// </summary>
        private void CheckForNewFile()
        {
            try
            {
                if (File.Exists(_filePath))
                {
                    DateTime fileCreationDate = File.GetCreationTime(_filePath);
                    TimeSpan dateDiff = DateTime.Today - fileCreationDate.Date;
                    if (dateDiff.Days > 0)
                    {
                        // A thread passes only while the event is set and then resets it, holding
                        // back other rollovers until the finally block sets it again.
                        _checkForNewFileEvent.WaitOne();
                        _checkForNewFileEvent.Reset();

                        if (Writer != null)
                        {
                            Writer.Close();
                            Writer.Dispose();
                        }

                        // Reopening also reruns the old-file cleanup in the same folder.
                        OpenNewFileLog(_folderPath);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Set on every path, including when no rollover happened, so the gate is never
                // left closed.
                _checkForNewFileEvent.Set();
            }
        }

        /// <summary>
        /// Age is counted in whole days from the creation date: with TraceFileMaxDays = 5, a file
        /// created six days ago is deleted and one created five days ago is kept.
        /// </summary>
        private void DeleteOutdatedLogFiles()
        {
            try
            {
                if (TraceFileMaxDays > 0)
                {
                    if (!string.IsNullOrEmpty(_folderPath))
                    {
                        if (!Directory.Exists(_folderPath))
                        {
                            Directory.CreateDirectory(_folderPath);
                        }

                        // The pattern is the file format with "*" in place of the timestamp, e.g.
                        // "MyApp_*.log", so only this assembly's logs are candidates.
                        string[] fileNames = Directory.GetFiles(_folderPath, string.Format(_formatFileName, "*"));
                        foreach (string fileName in fileNames)
                        {
                            DateTime fileCreationDate = File.GetCreationTime(fileName);
                            TimeSpan dateDiff = DateTime.Today - fileCreationDate.Date;
                            if (dateDiff.Days > TraceFileMaxDays)
                            {
                                // Each delete has its own catch, so one locked file does not stop
                                // the remaining files from being removed.
                                try
                                {
                                    File.Delete(fileName);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">"true"/"false"</param>
        protected override void Dispose(bool disposing)
        {
            if (Writer != null)
            {
                Flush();
                Writer.Close();
                Writer = null;
            }

            // Removed from Trace.Listeners so Trace no longer routes messages to this disposed
            // listener.
            Trace.Listeners.Remove(this);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Enhances the Writeline
        /// </summary>
        /// <param name="message">Message to trace</param>
        public override void WriteLine(string message)
        {
            // The caller's IndentLevel is saved and restored in finally; it is forced to 0 for the
            // write so base.WriteLine adds no leading spaces before the timestamp.
            int indentLevel = IndentLevel;
            try
            {
                // Rollover is checked first, so the size limit below is measured against the file
                // that will actually be written.
                CheckForNewFile();
                
                FileInfo fileInfo;
                if (File.Exists(LogFilePath))
                {
                    fileInfo = new FileInfo(LogFilePath);
                    // Once the file passes the limit, messages are dropped silently until the next
                    // day's rollover opens a new file.
                    if (fileInfo != null && fileInfo.Length > TraceFileMaxSize * _1MB)
                    {
                        return;
                    }
                }

                // Case-insensitive, and the value run also takes ";" and "=", so
                // "Password=abc;Timeout=5" becomes "password = xxxxx" up to the next whitespace.
                Match match = Regex.Match(message, @"password\s*=\s*[\w~!@#$%^&\*\(\)-_\+=\\\|;:'""<>/?]+", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    message = Regex.Replace(message, @"password\s*=\s*[\w~!@#$%^&\*\(\)-_\+=\\\|;:'""<>/?]+", "password = xxxxx", RegexOptions.IgnoreCase);
                }

                IndentLevel = 0;
                // Produces lines such as "<yyyy-MM-dd HH:mm:ss.fff>;07;message", matching the
                // header written when the file was opened.
                string formattedMessage = string.Format(_traceMessageFormat, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), Thread.CurrentThread.ManagedThreadId, message);
                base.WriteLine(formattedMessage);
                Flush();
            }
            catch
            {
            }
            finally
            {
                IndentLevel = indentLevel;
            }
        }

        /// <summary>
        /// Write a trace message
        /// </summary>
        /// <param name="message">Text to write</param>
        /// <param name="category">Category</param>
        public static void WriteLine(string message, string category)
        {
            // Unlike the WriteLineError-style helpers, these overloads apply no TraceLevel filter.
            WriteLine(message, category, 0);
        }

        /// <summary>
        /// Write a trace message
        /// </summary>
        /// <param name="message">Text to write</param>
        /// <param name="indentLevel">Indent level</param>
        public static void WriteLine(string message, int indentLevel)
        {
            WriteLine(message, "INFO", indentLevel);
        }

        /// <summary>
        /// Write a trace message
        /// </summary>
        /// <param name="message">Text to write</param>
        /// <param name="category">Category</param>
        /// <param name="indentLevel">Indent level</param>
        public static void WriteLine(string message, string category, int indentLevel)
        {
            try
            {
                int initialLevel = Trace.IndentLevel;
                Trace.IndentLevel = indentLevel;

                // Goes to every listener in Trace.Listeners, not only this one; the TraceListener
                // base writes it as "category: message".
                Trace.WriteLine(message, category);

                Trace.IndentLevel = initialLevel;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write an exception trace message
        /// </summary>
        public static void WriteLineException(string message, params object[] args)
        {
            try
            {
                // TraceLevel is ordered Off < Error < Warning < Info < Verbose, so Error lets
                // exceptions and errors through; the default Off blocks every filtered helper.
                if (TraceLevel >= TraceLevel.Error)
                {
                    if (args != null && args.Length > 0)
                    {
                        // Formatting happens only when arguments are given, so a message with
                        // literal braces and no arguments is written unchanged.
                        message = string.Format(message, args);
                    }
                    Trace.WriteLine(message, "EXCEPTION");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write an error trace message
        /// </summary>
        public static void WriteLineError(string message, params object[] args)
        {
            try
            {
                if (TraceLevel >= TraceLevel.Error)
                {
                    if (args != null && args.Length > 0)
                    {
                        message = string.Format(message, args);
                    }
                    Trace.WriteLine(message, "ERROR");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write a warning trace message
        /// </summary>
        public static void WriteLineWarning(string message, params object[] args)
        {
            try
            {
                if (TraceLevel >= TraceLevel.Warning)
                {
                    if (args != null && args.Length > 0)
                    {
                        message = string.Format(message, args);
                    }
                    Trace.WriteLine(message, "WARNING");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write an info trace message
        /// </summary>
        public static void WriteLineInfo(string message = null, params object[] args)
        {
            try
            {
                if (TraceLevel >= TraceLevel.Info)
                {
                    if (args != null && args.Length > 0)
                    {
                        message = string.Format(message, args);
                    }
                    Trace.WriteLine(message, "INFO");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Write an verbose trace message
        /// </summary>
        public static void WriteLineVerbose(string message = null, params object[] args)
        {
            try
            {
                if (TraceLevel >= TraceLevel.Verbose)
                {
                    if (args != null && args.Length > 0)
                    {
                        message = string.Format(message, args);
                    }
                    Trace.WriteLine(message, "VERBOSE");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the full filename of the rolling log file
        /// </summary>
        public string LogFileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// Gets the full file path of the rolling log file
        /// </summary>
        public string LogFilePath
        {
            get
            {
                return _filePath;
            }
        }

        /// <summary>
        /// Gets a value indicating the file listener is currently listening
        /// </summary>
        public bool IsListening
        {
            get
            {
                // True when any listener with this name is registered, not necessarily this
                // instance.
                return ((Trace.Listeners[_listenerName] == null) ? false : true);
            }
        }

        /// <summary>
        /// Gets or set the trace level (default Off)
        /// </summary>
        public static TraceLevel TraceLevel
        {
            get { return _TraceLevel; }
            set { _TraceLevel = value; }
        }

        /// <summary>
        /// Gets or set the max size of the log file (default 16MO)
        /// </summary>
        public static long TraceFileMaxSize
        {
            get { return _TraceFileMaxSize; }
            // Measured in megabytes, multiplied by _1MB when compared with the file length.
            set { _TraceFileMaxSize = value; }
        }

        /// <summary>
        /// Gets or set the age in days after which old log files are deleted (default 5 days)
        /// </summary>
        public static int TraceFileMaxDays
        {
            get { return _TraceFileMaxDays; }
            set { _TraceFileMaxDays = value; }
        }
    }
}
