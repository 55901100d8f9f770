// Stand-in for the native file dialogs (SFB, StandaloneFileBrowser): prints the dialog, reads the path from the player's input.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            Player.Out.WriteLine("[open dialog] Title: " + title + "  folder: " + directory + "  extension: " + extension + (multiselect ? "  multiple" : ""));
            string line = Player.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(line))
                return new string[0];
            string[] paths = line.Split('|').Select(p => p.Trim()).Where(p => p.Length > 0).Select(p => Resolve(directory, p)).ToArray();
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb)
        {
            cb(OpenFilePanel(title, directory, extension, multiselect));
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            Player.Out.WriteLine("[save dialog] Title: " + title + "  folder: " + directory + "  name: " + defaultName + "  extension: " + extension);
            string line = Player.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(line))
                return "";
            string path = Resolve(directory, line);
            string ext = (extension ?? "").TrimStart('.');
            if (ext.Length > 0 && !path.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase))
                path += "." + ext;
            return path;
        }

        public static void SaveFilePanelAsync(string title, string directory, string defaultName, string extension, Action<string> cb)
        {
            cb(SaveFilePanel(title, directory, defaultName, extension));
        }

        private static string Resolve(string directory, string path)
        {
            return Path.Combine(string.IsNullOrEmpty(directory) ? Directory.GetCurrentDirectory() : directory, path);
        }
    }
}
