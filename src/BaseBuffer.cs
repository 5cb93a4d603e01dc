/*
 * A component base holding its BufferSystem, with four virtual hooks that do nothing unless
 * overridden.
 */
using UnityEngine;

public class BaseBuffer : MonoBehaviour
{
	public BufferSystem system;

	public virtual void Init()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void UnInit()
	{
	}

	public virtual void Reset()
	{
	}
}
