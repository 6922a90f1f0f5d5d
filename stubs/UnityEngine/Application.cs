// Stand-in for UnityEngine.Application, RuntimePlatform and Handheld: this always runs as a Linux player.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
    }

    public static class Application
    {
        internal static bool quitRequested;

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void Quit() { quitRequested = true; }
    }

    public static class Handheld
    {
        internal static int vibrations;
        public static void Vibrate() { vibrations++; }
    }
}
