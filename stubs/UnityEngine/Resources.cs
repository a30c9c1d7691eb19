// A stand-in for the Unity engine: loading the game's resources by name.
namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => null;
    }
}
