// A plain stand-in for Unity's UI and events and for the uSequencer asset: no engine can be had
// here. Nothing is drawn; each part holds what a script sets, for the host to read.

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;

        public void Invoke() => calls?.Invoke();
    }
}

namespace WellFired
{
    /// <summary>Plays a recorded motion (the lever); it keeps the rate it was last played at.</summary>
    public class USSequencer : UnityEngine.MonoBehaviour
    {
        public float PlaybackRate { get; set; }
        public float PlayedRate { get; private set; }

        public void Play() => PlayedRate = PlaybackRate;
    }
}
