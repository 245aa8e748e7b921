// Stand-in for UnityEngine.Application (Unity engine): data folder and quitting.
using System.IO;

namespace UnityEngine
{
    /// <summary>Application settings the scripts read; the host or tests set persistentDataPath.</summary>
    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>A writable folder (default: a folder under the system temp folder); created on read.</summary>
        public static string persistentDataPath
        {
            get
            {
                _persistentDataPath ??= Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
                Directory.CreateDirectory(_persistentDataPath);
                return _persistentDataPath;
            }
            set => _persistentDataPath = value;
        }

        /// <summary>Set by <see cref="Quit"/>; the host may stop when it sees it.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;

        /// <summary>The last URL opened: the stand-in for the browser records it instead of opening it.</summary>
        public static string openedUrl { get; private set; }

        public static void OpenURL(string url) => openedUrl = url;
    }
}
