/*
 * Writes timestamped lines to a log file under the user's application data folder through one
 * shared instance that Initialize creates. Creating it reads a log level from the registry to
 * decide whether Verbose lines are written, then opens the file for append, rolling it over once
 * it passes 1 MiB. Every static writer checks that both the instance and its stream exist, so
 * logging before Initialize, or after the file failed to open, does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

internal sealed class Logger
{
    private static Logger mInstance;
    private readonly string mFolder, mLogFilePath, mLogFilePathOld;
    private StreamWriter mStream;
    private bool mExtended;
    private Logger()
    {
        mFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\TeamViewer\";
        Directory.CreateDirectory(mFolder);
        mLogFilePath = mFolder + @"ZalmeNex.log";
        // The single previous log; each rollover replaces it.
        mLogFilePathOld = mLogFilePath + @".1";
        mExtended = false;
        // Must run before initializeLogFile, which writes the extended-logging notice based on the
        // flag set here.
        determineExtendedLoggingState();
        initializeLogFile();
    }

    public static void Initialize()
    {
        if (mInstance == null)
        {
            mInstance = new Logger();
        }
    }

    private void initializeLogFile()
    {
        try
        {
            FileInfo logFile = new FileInfo(mLogFilePath);
            bool existed = logFile.Exists;
            // Above 1048576 bytes (1 MiB) the old backup is deleted and the current file becomes
            // the backup; existed is cleared so no separator is written into the fresh file.
            if (existed && logFile.Length > 1048576L)
            {
                File.Delete(mLogFilePathOld);
                File.Move(mLogFilePath, mLogFilePathOld);
                existed = false;
            }
            // AutoFlush writes each line to disk as soon as it is logged.
            mStream = new StreamWriter(mLogFilePath, true) { AutoFlush = true };
            if (existed)
            {
                // Two blank lines separate this session from the previous one in the same file.
                mStream.WriteLine();
                mStream.WriteLine();
            }
            if (mExtended)
            {
                mStream.WriteLine("Extended logging enabled");
            }
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch
        {
        }
    }

    private static string getTimestamp()
    {
        // UTC with millisecond precision, so lines sort by time across sessions.
        return DateTime.UtcNow.ToString("yyyy/MM/dd HH:mm:ss.fff");
    }

    private void determineExtendedLoggingState()
    {
        try
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TeamViewer");
            int level = 0;
            if (key == null)
            {
                // Falls back to the 32-bit registry view when the native key is missing.
                key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\TeamViewer");
            }
            if (key != null)
            {
                // A missing or non-integer LogLevel counts as 0, which leaves extended logging
                // off.
                level = key.GetValue("LogLevel") as int? ?? 0;
                // Only levels from 1 through 70 turn on Verbose output.
                if (level > 0 && level <= 70)
                {
                    mExtended = true;
                }
            }
            key.Close();
        }
        catch
        {
        }
    }

    public static void Info(string message)
    {
        if (mInstance != null && mInstance.mStream != null)
        {
            mInstance.mStream.WriteLine(getTimestamp() + " [Info] " + message);
        }
    }

    public static void InfoFormat(string format, params object[] args)
    {
        Info(string.Format(format, args));
    }

    /// <summary>
    /// Calls to this method are removed from builds where DEBUG is not defined.
    /// </summary>
    [Conditional("DEBUG")]
    public static void Debug(string message)
    {
        if (mInstance != null && mInstance.mStream != null)
        {
            mInstance.mStream.WriteLine(getTimestamp() + " [Debug] " + message);
        }
    }

    public static void Error(string message, Exception exception)
    {
        if (mInstance != null && mInstance.mStream != null)
        {
            mInstance.mStream.WriteLine(getTimestamp() + " [Error] " + message);
            if (exception != null)
            {
                // The stack trace is written before the message.
                mInstance.mStream.WriteLine(exception.StackTrace);
                mInstance.mStream.WriteLine(exception.Message);
            }
        }
    }

    public static void VerboseFormat(string format, params object[] args)
    {
        // Verbose lines also need the extended flag, and the format string is only expanded when
        // they will be written.
        if (mInstance != null && mInstance.mExtended && mInstance.mStream != null)
        {
            string message = string.Format(format, args);
            mInstance.mStream.WriteLine(getTimestamp() + " [Verbose] " + message);
        }
    }
}
