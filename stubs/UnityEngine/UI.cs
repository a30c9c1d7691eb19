// A stand-in for the Unity engine: the UI text, a behaviour that keeps its string.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }
}
