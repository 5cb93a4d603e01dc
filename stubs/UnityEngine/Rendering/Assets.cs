// Stand-in for Unity's art and sound assets (Sprite, Font, AudioClip: blank placeholders) and AudioSource.
namespace UnityEngine
{
	public class Sprite : Object { }

	public class Font : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Behaviour { }
}
