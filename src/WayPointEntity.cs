using UnityEngine;

/// <summary>
/// Walks body along the child CPC_WayPoint; Disable pauses the walk and Enable resumes it.
/// </summary>
public class WayPointEntity : AIEntity
{
	public CPC_WayPoint path;
	public GameObject body;

	public override void Init()
	{
		base.Init();
		if (path == null)
		{
			path = GetComponentInChildren<CPC_WayPoint>();
		}
	}

	void Start()
	{
		path.selectedCamera = body.transform;
		path.Init();
		path.PlayPath(path.playOnAwakeTime);
	}

	public override void Disable()
	{
		if (path)
		{
			path.PausePath();
		}
		base.Disable();
	}

	public override void Enable()
	{
		if (path)
		{
			path.ResumePath();
		}
		base.Enable();
	}
}
