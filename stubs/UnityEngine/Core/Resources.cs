// Stand-in for Unity's Resources (the host's registered prefabs, else text files shipped under Resources/) and TextAsset.
namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path) { return Engine.LoadAsset(path); }

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}
}
