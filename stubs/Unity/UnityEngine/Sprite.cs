// Stand-in for UnityEngine.Sprite: a named blank image; a `.png` file under Resources loads as one.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
