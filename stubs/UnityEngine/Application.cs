// Stand-in for UnityEngine.Application, Time and Debug: data folders, OpenURL through xdg-open,
// Quit with wantsToQuit, simulated time at 30 frames a second, and logs kept for tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Fixed here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "1.0";
        public static string dataPath => AppDomain.CurrentDomain.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StreamingAssets");

        public static string persistentDataPath
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                // Unity uses XDG_CONFIG_HOME when it is set; this stub always builds the path from
                // HOME's .config folder.
                string path = Path.Combine(home, ".config", "unity3d", "DefaultCompany", "PlanningTool");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        public static void OpenURL(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "\\\"") + "\"") { UseShellExecute = false });
            }
            catch (Exception e)
            {
                Debug.LogError("OpenURL failed for " + url + ": " + e.Message);
            }
        }

        public static void Quit()
        {
            if (wantsToQuit != null)
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                    if (!handler())
                        return;
            quitting?.Invoke();
            Host.QuitRequested = true;
        }

        internal static void Reset()
        {
            isPlaying = false;
            wantsToQuit = null;
            quitting = null;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at one thirtieth of a second and never scaled: timeScale is only stored, while
        /// Unity scales deltaTime and time by it.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float unscaledDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float unscaledTime => time;
        public static float realtimeSinceStartup => time;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time = frameCount * deltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0;
        }
    }

    public static class Debug
    {
        public static readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Writes to standard error only; Unity sends this to its console and log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Errors.Add(exception.ToString());
            Console.Error.WriteLine(exception);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height = 8)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines = 3, int maxLines = 3)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
