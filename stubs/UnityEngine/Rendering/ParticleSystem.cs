// Stand-in for Unity's ParticleSystem (play state and the module settings the game sets; no particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// A system that does not loop counts as playing for this long after it starts.
		const float RunTime = 5f;

		[SerializeField] bool looping = true;
		bool playing;
		float startTime;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule();
		public bool isPlaying => playing && (looping || Time.time - startTime < RunTime);

		void Awake()
		{
			Play(false);
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren))
			{
				if (ps.isPlaying) continue;
				ps.playing = true;
				ps.startTime = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren)) ps.playing = false;
		}

		public struct MainModule
		{
			readonly ParticleSystem system;
			internal MainModule(ParticleSystem system) { this.system = system; }
			public bool loop { get { return system.looping; } set { system.looping = value; } }
			public MinMaxCurve startRotation;
		}

		public struct EmissionModule
		{
			public MinMaxCurve rateOverTime;
		}

		public struct MinMaxCurve
		{
			public float constant;
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
		}
	}
}
