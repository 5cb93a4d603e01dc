/// <summary>
/// A state base with a name, its manager, a context object, and empty hooks for enter, exit,
/// updates and cleanup.
/// </summary>
public class BaseState
{
	public string name;
	public StateManager manager;
	public object context;

	public virtual void OnEnter(BaseState prev)
	{
	}

	public virtual void OnExit(BaseState next)
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnFixedUpdate()
	{
	}

	public virtual void CleanUp()
	{
	}
}
