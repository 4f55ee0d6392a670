// Stand-in for Unity's UnityEngine.Application: paths and platform the host sets; Quit raises quitting for the host.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");

        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Netrunner");

        public static RuntimePlatform platform { get; set; } = OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and returns; Unity's Quit also shuts the player down.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}
