// Stand-in for Destructible2D's D2dDestructible (the sprite fracturing is art; only the damage counter is kept).
using UnityEngine;

namespace Destructible2D {
	public class D2dDestructible : MonoBehaviour {
		public float Damage;
	}
}
