// Stand-in for Unity's ParticleSystem (play state and the module settings the game sets; no particles).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] bool m_Loop = true;
		[SerializeField] float m_Duration = 5f;
		[SerializeField] MinMaxCurve m_StartRotation;
		[SerializeField] MinMaxCurve m_RateOverTime = 10f;
		bool playing;
		float startTime;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public bool isPlaying => playing && (m_Loop || Time.time - startTime < m_Duration);

		void Awake()
		{
			if (m_PlayOnAwake) Play(false);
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
			public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
			public MinMaxCurve startRotation { get { return system.m_StartRotation; } set { system.m_StartRotation = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;
			internal EmissionModule(ParticleSystem system) { this.system = system; }
			public MinMaxCurve rateOverTime { get { return system.m_RateOverTime; } set { system.m_RateOverTime = value; } }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
	}
}
