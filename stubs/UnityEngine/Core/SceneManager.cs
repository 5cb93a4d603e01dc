// Stand-in for Unity's SceneManager: scenes registered by the host, loaded at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }

		public static Scene GetActiveScene() { return Engine.activeScene; }
	}
}
