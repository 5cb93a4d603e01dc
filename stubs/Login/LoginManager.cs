// Stand-in for the sign-in, analytics and leaderboard service: never signed in, keeps nothing remote, logs analytics events.
using System.Text;
using UnityEngine;

public class LoginManager : Singleton<LoginManager> {
	public class LoginProxy {
		public string GetDebugInfo() { return "offline"; }
	}

	readonly LoginProxy proxy = new LoginProxy();

	public bool Valide { get; private set; }
	public string CharacterID { get { return string.Empty; } }
	public int DLC_Position { get { return 0; } }
	public int DLC_LastPosition { get { return 0; } }

	public void Tick() { Valide = true; }
	public bool NeedLogin() { return true; }
	public bool NeedLogout() { return false; }
	public bool IsTencentLogin() { return false; }
	public LoginProxy GetLoginProxy() { return proxy; }
	public void LoginQQ() { FailLogin("QQ"); }
	public void LoginWechat() { FailLogin("Wechat"); }
	public void Logout() { Debug.Log("[Login] Logout: not signed in"); }
	public void MarkRead() { }

	void FailLogin(string service) {
		Debug.Log("[Login] " + service + " sign-in unavailable");
		Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ChinaSocialLoginFailure);
	}

	public void RecordEvent(string name, params object[] pairs) {
		var line = new StringBuilder("[Analytics] ").Append(name);
		for (int i = 0; i + 1 < pairs.Length; i += 2) line.Append(' ').Append(pairs[i]).Append('=').Append(pairs[i + 1]);
		Debug.Log(line.ToString());
	}

	public void SaveScore(int score, int food, int time, int taps, int part, int distance, int duration) {
		Debug.Log("[Login] SaveScore " + score + " not sent: not signed in");
	}

	public void SaveDLCScore(int distance, int a, int b, int c, int d, int e, int f) {
		Debug.Log("[Login] SaveDLCScore " + distance + " not sent: not signed in");
	}
}
