using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws the line from trackA through the chain links to trackB with the LineRenderer beside the
/// Player: width at the heads, width times the center width at the middle.
/// </summary>
public class PlayerLineRender : MonoBehaviour
{
	public float width = 1;
	private float centerWidth = 1;
	private LineRenderer line;
	private Player player;

	void Awake()
	{
		line = GetComponent<LineRenderer>();
		player = GetComponent<Player>();
	}

	public void SetCenterWidth(float w)
	{
		centerWidth = w;
	}

	void LateUpdate()
	{
		List<Rigidbody2D> chains = player.chains;
		line.positionCount = chains.Count + 2;
		line.SetPosition(0, player.trackA.transform.position);
		for (int i = 0; i < chains.Count; i++)
		{
			line.SetPosition(i + 1, chains[i].transform.position);
		}
		line.SetPosition(chains.Count + 1, player.trackB.transform.position);
		line.widthMultiplier = width;
		line.widthCurve = new AnimationCurve(new Keyframe(0f, 1f, 0f, 0f), new Keyframe(0.5f, centerWidth, 0f, 0f), new Keyframe(1f, 1f, 0f, 0f));
	}
}
