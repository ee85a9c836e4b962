// Plain stand-in for the Unity engine: Screen and SystemInfo.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceVersion => "None (no graphics device)";
    }
}
