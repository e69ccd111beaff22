// Stand-in for UnityEngine.AudioClip: a named blank clip with a length; a `.wav` file under
// Resources loads as one.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
    }
}
