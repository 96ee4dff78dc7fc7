/*
 * Writes diagnostic lines to a file under the user's roaming application data folder through one
 * shared instance that Initialize creates. The constructor reads the machine-wide level from the
 * registry and then opens the file, rolling it to a backup once it grows past 1 MiB. Every static
 * write method does nothing when the instance is missing or the file could not be opened.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

internal sealed class Logger
{
  private static Logger instance;
  private readonly string logPath;
  private readonly string backupPath;
  private StreamWriter writer;
  private bool verbose;

  private Logger()
  {
    this.logPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
    string folderName = StringDecoder.Decode(-1945004710);
    this.logPath += folderName;
    Directory.CreateDirectory(this.logPath);
    string fileName = StringDecoder.Decode(-1945004696);
    this.logPath += fileName;
    string backupSuffix = StringDecoder.Decode(-1945004770);
    this.backupPath = this.logPath + backupSuffix;
    this.verbose = false;
    // ReadLogLevel must run before OpenLog, because OpenLog writes its header line only when
    // verbose is already set.
    this.ReadLogLevel();
    this.OpenLog();
  }

  public static void Initialize()
  {
    if (Logger.instance != null)
      return;
    Logger.instance = new Logger();
  }

  private void OpenLog()
  {
    // Any failure is swallowed and leaves writer null, so later writes are skipped instead of
    // throwing.
    try
    {
      FileInfo fileInfo = new FileInfo(this.logPath);
      bool exists = fileInfo.Exists;
      // 1048576 bytes is 1 MiB. A larger file replaces the previous backup and a new empty log
      // begins, so at most the current file and one backup are kept.
      if (exists && fileInfo.Length > 1048576L)
      {
        File.Delete(this.backupPath);
        File.Move(this.logPath, this.backupPath);
        exists = false;
      }
      // Append mode keeps earlier runs, and AutoFlush sends each line to disk as soon as it is
      // written.
      this.writer = new StreamWriter(this.logPath, true)
      {
        AutoFlush = true
      };
      // Two blank lines separate this session from the previous one in the same file.
      if (exists)
      {
        this.writer.WriteLine();
        this.writer.WriteLine();
      }
      if (this.verbose)
        this.writer.WriteLine(StringDecoder.Decode(-1945004608));
    }
    catch (UnauthorizedAccessException)
    {
    }
    catch
    {
    }
  }

  private static string Timestamp() => DateTime.UtcNow.ToString(StringDecoder.Decode(-1945004574));

  private void ReadLogLevel()
  {
    try
    {
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringDecoder.Decode(-1945004672));
      int logLevel = 0;
      if (registryKey == null)
        registryKey = Registry.LocalMachine.OpenSubKey(StringDecoder.Decode(-1945004634));
      if (registryKey != null)
      {
        logLevel = registryKey.GetValue(StringDecoder.Decode(-1945003456)) as int? ?? 0;
        // Only values 1 through 70 inclusive turn verbose on. A value of 0 or above 70 leaves it
        // off, and so does a missing or non-integer value, which reads as 0.
        if (logLevel > 0 && logLevel <= 70)
          this.verbose = true;
      }
      registryKey.Close();
    }
    catch
    {
    }
  }

  public static void Write(string message)
  {
    if (Logger.instance == null || Logger.instance.writer == null)
      return;
    Logger.instance.writer.WriteLine(Logger.Timestamp() + StringDecoder.Decode(-1945003440) + message);
  }

  /// <summary>
  /// string.Format throws FormatException when the placeholders don't match args, and nothing here
  /// catches it.
  /// </summary>
  public static void WriteFormat(string format, object[] args) => Logger.Write(string.Format(format, args));

  /// <summary>
  /// Because of Conditional, calls are removed from builds without DEBUG. WriteDebugFormat is
  /// instead gated at run time by verbose.
  /// </summary>
  [Conditional("DEBUG")]
  public static void WriteDebug(string message)
  {
    if (Logger.instance == null || Logger.instance.writer == null)
      return;
    Logger.instance.writer.WriteLine(Logger.Timestamp() + StringDecoder.Decode(-1945003420) + message);
  }

  public static void WriteError(string message, Exception exception)
  {
    if (Logger.instance == null || Logger.instance.writer == null)
      return;
    Logger.instance.writer.WriteLine(Logger.Timestamp() + StringDecoder.Decode(-1945003416) + message);
    if (exception == null)
      return;
    // The stack trace is written before the exception message.
    Logger.instance.writer.WriteLine(exception.StackTrace);
    Logger.instance.writer.WriteLine(exception.Message);
  }

  public static void WriteDebugFormat(string format, object[] args)
  {
    if (Logger.instance == null || Logger.instance.writer == null || !Logger.instance.verbose)
      return;
    // The string is formatted only after the verbose check, so nothing is formatted when verbose
    // is off.
    string str = string.Format(format, args);
    Logger.instance.writer.WriteLine(Logger.Timestamp() + StringDecoder.Decode(-1945003396) + str);
  }
}
