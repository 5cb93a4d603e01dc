/*
 * Holds the buffers attached to one container, at most one per concrete type, identified by the
 * hash of its Type. Typed AddBuffer loads the prefab registered in bufferMap by Init and
 * instantiates it only when no buffer of that type is present. Adding another instance of a type
 * already held resets the existing one instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class BufferSystem : MonoBehaviour {
	private Transform bufferObj;
	private List<BaseBuffer> buffers = new List<BaseBuffer> ();
	private Dictionary<int, string> bufferMap = new Dictionary<int, string>();

	public void Init(Transform container)
	{
		bufferObj = container;

		bufferMap.Add (typeof(ExtentMaxVelocity).GetHashCode (), "Prefabs/Buffer/ExtentMaxVelocity");
	}

	public void AddBuffer(BaseBuffer buffer)
	{
		if (buffer != null && !buffers.Contains (buffer)) {
			int hash = buffer.GetType ().GetHashCode ();
			for (int i = 0; i < buffers.Count; i++) {
				int otherHash = buffers [i].GetType ().GetHashCode ();
				if (hash == otherHash) {
					buffers [i].Reset ();
					return;
				}
			}

			buffers.Add (buffer);
			buffer.system = this;
			buffer.Init ();
			// When a buffer of the same type is already held, that one is Reset and the passed
			// object is not registered, initialised or parented.
			buffer.transform.parent = bufferObj;
		}
	}

    public bool HasBuffer(int code)
    {
        for(int i = 0; i < buffers.Count; i++)
        {
            int hash = buffers[i].GetType().GetHashCode();
            if(code == hash)
            {
                return true;
            }
        }

        return false;
    }

	public void AddBuffer<T>() where T : BaseBuffer
	{
		int bufferHash = typeof (T).GetHashCode ();

		// Types with no registered path are ignored.
		if (bufferMap.ContainsKey(bufferHash))
		{
			string bufferPath = bufferMap [bufferHash];
            if(HasBuffer(bufferHash) == false)
            {
                GameObject instance = GameObject.Instantiate (Resources.Load (bufferPath) as GameObject);
                AddBuffer(instance.GetComponent<BaseBuffer>());
            }
		}
	}

	public void RemoveBuffer(BaseBuffer buffer)
	{
		if (buffer != null && buffers.Contains(buffer))
		{
			buffers.Remove (buffer);
			buffer.UnInit ();
            GameObject.Destroy(buffer.gameObject);
		}
	}

	public void RemoveBuffer<T>() where T : BaseBuffer
	{
		int hash = typeof (T).GetHashCode ();
		for (int i = buffers.Count, j = 0; j < i; j++)
		{
			if (buffers [j].GetType ().GetHashCode () == hash)
			{
				RemoveBuffer (buffers [j]);
				// Stepping j and the bound i back after each removal keeps the loop on the entry
				// that shifted into slot j.
				j--;
				i--;
			}
		}
	}
}
