// Stand-in for Unity's 2D joints: a hinge pins the anchor to the connected anchor, distance and spring joints keep a distance.
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Joint2D : Behaviour
	{
		internal static readonly List<Joint2D> all = new List<Joint2D>();

		[SerializeField] Rigidbody2D otherBody;
		[SerializeField] Vector2 otherAnchor;
		public Vector2 anchor;

		internal bool configured;

		public Rigidbody2D connectedBody
		{
			get => otherBody;
			set { otherBody = value; configured = false; }
		}

		public Vector2 connectedAnchor
		{
			get => otherAnchor;
			set { otherAnchor = value; configured = true; }
		}

		internal virtual bool AutoAnchor => false;
		internal virtual float Length => 0f;
		internal virtual bool Soft => false;

		internal Rigidbody2D body => GetComponent<Rigidbody2D>();
		internal bool Live => this != null && enabled && gameObject.activeInHierarchy && body != null && body.Live;

		internal Vector2 ConnectedWorld()
		{
			if (!configured && AutoAnchor)
			{
				Vector2 w = transform.TransformPoint(anchor);
				otherAnchor = otherBody != null ? (Vector2)otherBody.transform.InverseTransformPoint(w) : w;
				configured = true;
			}
			return otherBody != null ? (Vector2)otherBody.transform.TransformPoint(otherAnchor) : otherAnchor;
		}

		void OnEnable() { all.Add(this); }

		void OnDisable() { all.Remove(this); }
	}

	public class HingeJoint2D : Joint2D
	{
		internal override bool AutoAnchor => true;
	}

	public class DistanceJoint2D : Joint2D
	{
		public float distance = 1f;

		internal override float Length => distance;
	}

	public class SpringJoint2D : Joint2D
	{
		public float distance = 1f, frequency = 1f, dampingRatio;

		internal override float Length => distance;
		internal override bool Soft => frequency > 0f;
	}
}
