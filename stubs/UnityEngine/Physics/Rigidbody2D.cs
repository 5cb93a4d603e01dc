// Stand-in for Unity's Rigidbody2D (plain 2D physics: the body's pose is its transform's).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		internal static readonly List<Rigidbody2D> all = new List<Rigidbody2D>();

		public RigidbodyType2D bodyType;
		internal const float AngularDrag = 0.05f;

		public float mass = 1f, gravityScale = 1f;
		public bool freezeRotation;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }

		internal Vector2 force, impulse, start, next;
		internal bool hasMove, hasTurn, inStep;
		internal Vector2 movePos;
		internal float moveRot;
		internal readonly int id = Physics2D.NextId();

		public bool isKinematic
		{
			get => bodyType == RigidbodyType2D.Kinematic;
			set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
		}

		/// <summary>
		/// Reads and writes the transform at once. In Unity, position is the body's own pose, which
		/// reaches the transform only when the simulation syncs it.
		/// </summary>
		public Vector2 position
		{
			get => transform.position;
			set { var p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}

		internal float rotation
		{
			get => transform.rotation.eulerAngles.z;
			set { var e = transform.rotation.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
		}

		internal bool Dynamic => bodyType == RigidbodyType2D.Dynamic;
		internal float InvMass => Dynamic && mass > 0f ? 1f / mass : 0f;
		internal bool Live => this != null && gameObject.activeInHierarchy;

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse) impulse += f; else force += f;
		}

		public void MovePosition(Vector2 p) { movePos = p; hasMove = true; }

		public void MoveRotation(float angle) { moveRot = angle; hasTurn = true; }

		void Awake() { all.Add(this); }

		void OnDestroy() { all.Remove(this); }
	}
}
