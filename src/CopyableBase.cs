/*
 * Base component whose virtual Copy lets subclasses take values from another component.
 */
using UnityEngine;

public class CopyableBase : MonoBehaviour {
	public virtual void Copy(CopyableBase copy) { }
}
