// Stand-in for Wwise's AkTerminator component: the engine would be terminated at application quit, which ends the process here.
using UnityEngine;

public class AkTerminator : MonoBehaviour { }
