// Scene 2 (the game), bare for now: the camera the game's UI and sounds look for.
using UnityEngine;

static class GameScene
{
	public static void Register()
	{
		Engine.RegisterScene(2, "Game", Build);
	}

	static void Build()
	{
		Camera cam = B.Go("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
		cam.gameObject.tag = "MainCamera";
		cam.orthographicSize = 6.67f;
		cam.transform.position = new Vector3(0, 0, -10);
	}
}
