using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the start's scene in a fresh HOME and drives it with typed commands, as a user does. Fails
/// the test when anything logged an error or an exception.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly string Home;
    private static readonly string s_path = Environment.GetEnvironmentVariable("PATH");

    public Session(string home = null)
    {
        Home = home ?? Path.Combine(Path.GetTempPath(), "espt-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Home);
        string bin = Home + ".bin";
        Directory.CreateDirectory(bin);
        File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"$HOME/opened.txt\"\n");
        System.Diagnostics.Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
        Environment.SetEnvironmentVariable("PATH", bin + ":" + s_path);
        Start();
    }

    /// <summary>Starts the program again in the same HOME, as a user's next run.</summary>
    public void Start()
    {
        Host.Reset();
        Debug.Errors.Clear();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        UIManager.MenuLocked = false;
        UIManager.TextFallbackMode = 0;
        typeof(UIManager).GetField("Quitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        TextManager.Reload();
        Scene.Build();
        Host.Play();
        Host.Run(1f);
    }

    /// <summary>Runs the typed lines (commands and dialog answers) and returns what the player printed.</summary>
    public string Run(params string[] lines)
    {
        var output = new StringWriter();
        Player.In = new StringReader(string.Join("\n", lines) + "\n");
        Player.Out = output;
        Player.Run();
        return output.ToString();
    }

    /// <summary>Starts the program itself in this HOME, as a user does, and returns what it printed.</summary>
    public string RunProgram(string arguments, params string[] lines)
    {
        var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.exe") + "\" " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.EnvironmentVariables["HOME"] = Home;
        using (var p = System.Diagnostics.Process.Start(start))
        {
            p.ErrorDataReceived += (sender, e) => { if (e.Data != null && (e.Data.StartsWith("Error:") || e.Data.Contains("Exception:"))) lock (Debug.Errors) Debug.Errors.Add(e.Data); };
            p.BeginErrorReadLine();
            p.StandardInput.Write(string.Join("\n", lines) + "\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    /// <summary>What the stand-in xdg-open was started with, waiting a little for it to run.</summary>
    public string Opened
    {
        get
        {
            string path = Path.Combine(Home, "opened.txt");
            for (int i = 0; i < 50 && !File.Exists(path); i++)
                System.Threading.Thread.Sleep(100);
            System.Threading.Thread.Sleep(100);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }

    public string Data(string relative) => Path.Combine(Application.persistentDataPath, relative);

    public void Dispose()
    {
        string errors = string.Join("\n", Debug.Errors);
        Host.Reset();
        Directory.Delete(Home, true);
        Directory.Delete(Home + ".bin", true);
        Assert.True(errors.Length == 0, "logged errors:\n" + errors);
    }
}
