/*
 * Checks the Logger's line format, its rotation by size and the registry level that lets verbose
 * lines through. Stop and Restart reach the private singleton by reflection, so each test gets a
 * fresh Logger writing to the path Harness.LogPath gives. The registry test deletes its key and
 * restarts again, so later tests log at the default level.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using TeamViewer;
using Xunit;

public class LoggerTests
{
    /// <summary>Ends the Logger as the end of the process would.</summary>
    private static void Stop()
    {
        FieldInfo instance = typeof(Logger).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static);
        ((StreamWriter)typeof(Logger).GetField("mStream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance.GetValue(null)))?.Dispose();
        instance.SetValue(null, null);
    }

    /// <summary>Starts the Logger anew, as a new process would.</summary>
    private static string Restart()
    {
        Logger.Initialize();
        // Initialize runs first so Stop has a Logger to read mStream from; reading that instance
        // field through a null singleton would throw.
        Stop();
        Logger.Initialize();
        return Harness.LogPath();
    }

    [Fact]
    public void LinesCarryTimeAndLevel()
    {
        string path = Restart();
        Logger.Info("started");
        Logger.InfoFormat("count {0}", 2);
        Logger.Error("failed", new InvalidOperationException("why"));
        string log = Harness.Read(path);
        // A line starts with year/month/day, the time to milliseconds and the level in brackets;
        // the \r? lets either line ending pass.
        Assert.Matches(new Regex(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} \[Info\] started\r?$", RegexOptions.Multiline), log);
        Assert.Contains("[Info] count 2", log);
        // An error line is followed by one line of any content and then the exception's message.
        Assert.Matches(new Regex(@"\[Error\] failed\r?\n.*\r?\nwhy\r?$", RegexOptions.Multiline), log);
    }

    [Fact]
    public void ALogOverOneMebibyteIsRotated()
    {
        string path = Restart();
        Logger.Info("old session");
        Stop();
        // The file is already closed, so these 1048576 bytes push it past one mebibyte and the
        // next start finds the old content to move into path + ".1".
        File.AppendAllText(path, new string('x', 1048576));
        Restart();
        Logger.Info("new session");
        Assert.Contains("old session", File.ReadAllText(path + ".1"));
        Assert.DoesNotContain("old session", Harness.Read(path));
        Assert.Contains("new session", Harness.Read(path));
    }

    /// <summary>
    /// 0 and 71 lie just outside the accepted range, and 70 is its top.
    /// </summary>
    [Theory]
    [InlineData(0, false)]
    [InlineData(70, true)]
    [InlineData(71, false)]
    public void VerboseLinesNeedLogLevelOneToSeventy(int level, bool verbose)
    {
        string keyName = @"SOFTWARE\" + typeof(ITvApplication2).Namespace;
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyName))
        {
            key.SetValue("LogLevel", level);
        }
        try
        {
            // The key is written before Restart so the new Logger starts with that level.
            string path = Restart();
            Logger.VerboseFormat("detail {0}", level);
            Assert.Equal(verbose, Harness.Read(path).Contains("[Verbose] detail " + level));
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(keyName);
            Restart();
        }
    }
}
