// Plain stand-in for the Unity engine: Canvas and CanvasGroup as data holders.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
