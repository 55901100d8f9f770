/*
 * Drives the app through Session with typed lines and checks language switching, the fallback-key
 * shortcut, text download at start and the update dialog. Assertions read the text that show
 * returns, the paths recorded in Opened and files in the data folder. Two tests run a local Python
 * server over an edited copy of the shipped sheets and make it the default web proxy until it is
 * disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class LanguageTests
{
    [Fact]
    public void ChosenLanguageReloadsEveryTextAndIsKept()
    {
        using (var s = new Session())
        {
            // Button2 of the language dialog gives the Portuguese labels asserted below. Modules
            // opens the navigation so that its titles appear in the show output.
            string shown = s.Run("click Onboarding/Go", "click Header/Language", "click GenericDialog/Panel/Button2", "click Modules", "show");
            Assert.Contains("Header/Language/Label: Idioma", shown);
            Assert.Contains("ModulesNavigation/Module1/Title: Módulo 1: Pergunta e objetivos", shown);
            Assert.Contains("Module1/Next/Label: Pergunta", shown);
            Assert.Contains("Header/FileName: Novo plano", shown);
            s.Run("click Header/Guide");
            Assert.Contains("espt-por-feb21-final.pdf", s.Opened);

            // After Start the header is still Portuguese before any language click, and the dialog
            // message names the current language, so the choice is kept across starts.
            s.Start();
            shown = s.Run("show", "click Menu", "click MenuPanel/Panel/Language", "show");
            Assert.Contains("Header/Language/Label: Idioma", shown);
            Assert.Contains("GenericDialog/Panel/Message: O idioma atual é Português. Escolha um idioma:", shown);
            Assert.Contains("Header/Language/Label: Langue", s.Run("click GenericDialog/Panel/Button3", "show"));
        }
    }

    [Fact]
    public void FallbackShortcutCyclesItsThreeModesWithTheNotice()
    {
        using (var s = new Session())
        {
            s.Run("click Onboarding/Go", "click Header/Language", "click GenericDialog/Panel/Button2");
            // Each press of the shortcut moves to the next of three modes. In the first mode texts
            // are translated, and a text with no translation shows its sheet key, as the
            // objectives body does here.
            string shown = s.Run("key ctrl+shift+l", "show");
            Assert.Contains("LocDebug/Notice: Showing localised texts, fallback to localisation sheet keys", shown);
            Assert.Contains("MODULE1_OBJECTIVES/Title: Objetivos do módulo", shown);
            Assert.Contains("MODULE1_OBJECTIVES/Body: MODULE1_OBJECTIVES_TEXT", shown);
            shown = s.Run("key ctrl+shift+l", "show");
            Assert.Contains("LocDebug/Notice: Showing localisation sheet keys", shown);
            Assert.Contains("MODULE1_OBJECTIVES/Title: MODULE1_OBJECTIVES", shown);
            // The third press leaves debug mode. No notice is shown, and the body reads the
            // English text that the first mode had replaced with its key.
            shown = s.Run("key ctrl+shift+l", "show");
            Assert.DoesNotContain("LocDebug", shown);
            Assert.Contains("MODULE1_OBJECTIVES/Body: In this module", shown);
        }
    }

    [Fact]
    public void StartDownloadsTheTextsAndUsesThem()
    {
        // The server's English sheet gets a MENU row that differs from the shipped one, so seeing
        // that label at start proves the texts came from the server.
        using (var server = new Server(en => en.Replace("\nMENU,Menu", "\nMENU,Main menu")))
        using (var s = new Session())
        {
            string shown = s.Run("show");
            Assert.Contains("Header/Menu/Label: Main menu", shown);
            Assert.DoesNotContain("GenericDialog", shown);
            foreach (string code in new[] { "EN", "PT", "FR" })
                Assert.True(File.Exists(s.Data("Localisation/Localisations_" + code + ".txt")), code);

            string english = Path.Combine(server.Folder, "Localisations_EN.txt");
            // Editing the served file between starts checks that the texts are fetched again on
            // each start.
            File.WriteAllText(english, File.ReadAllText(english).Replace("Main menu", "Top menu"));
            s.Start();
            Assert.Contains("Header/Menu/Label: Top menu", s.Run("show"));
            // With the server stopped, the next start still shows the last fetched label, read
            // from the copy in the data folder.
            server.Stop();
            s.Start();
            Assert.Contains("Header/Menu/Label: Top menu", s.Run("show"));
        }
    }

    [Fact]
    public void NewerVersionOpensTheUpdateDialogWhoseYesOpensTheUrl()
    {
        // Raising the version row to 6 makes the served latest version newer than the installed 5,
        // and that opens the update dialog at start.
        using (var server = new Server(en => en.Replace("\nAPP_VERSION,5", "\nAPP_VERSION,6")))
        using (var s = new Session())
        {
            Assert.Contains("GenericDialog/Panel/Message: A new version is available (yours: 5, latest: 6). Download it now?", s.Run("show"));
            s.Run("click GenericDialog/Panel/Button1");
            Assert.Equal("https://example.org/planning-tool/download", s.Opened.Trim());

            server.Stop();
            // With the server down, the saved copy is read at start. Editing it to a non-numeric
            // version drives the parse-error path.
            string english = s.Data("Localisation/Localisations_EN.txt");
            File.WriteAllText(english, File.ReadAllText(english).Replace("APP_VERSION,6", "APP_VERSION,soon"));
            s.Start();
            Assert.Contains(UnityEngine.Debug.Errors, e => e.StartsWith("Error parsing version strings, current: 5, latest: soon"));
            // Errors is a static list, so clearing it keeps this expected error out of later
            // checks.
            UnityEngine.Debug.Errors.Clear();
        }
    }

    /// <summary>The localisation server stand-in over a copy of the shipped texts, reached through the web proxy.</summary>
    private sealed class Server : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
        private readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;
        private readonly Process _process;

        public Server(Func<string, string> editEnglish)
        {
            string shipped = Path.Combine(Application.streamingAssetsPath, "Localisation");
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(shipped))
                File.WriteAllText(Path.Combine(Folder, Path.GetFileName(file)), file.EndsWith("_EN.txt") ? editEnglish(File.ReadAllText(file)) : File.ReadAllText(file));

            // Walks up parent folders from the base directory until one of them holds the server
            // script.
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "stubs/localisation_server.py")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            // Binding port 0 lets the system pick a free loopback port. The port is read and
            // released so that the script can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _process = Process.Start(new ProcessStartInfo("python3", $"\"{repo}/stubs/localisation_server.py\" --port {port} --folder \"{Folder}\"") { UseShellExecute = false });
            // Polls with a TCP connect until the script accepts. Each refused attempt sleeps 100
            // ms. Once i reaches 100 the filter no longer matches, so the 101st failure propagates
            // after about 10 seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        break;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Kills the script only while it is running and waits for it to exit, so a second call,
        /// from a test and then from Dispose, does nothing.
        /// </summary>
        public void Stop()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
                _process.WaitForExit();
            }
        }

        public void Dispose()
        {
            Stop();
            WebRequest.DefaultWebProxy = _proxy;
            Directory.Delete(Folder, true);
        }
    }
}
