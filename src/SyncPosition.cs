using UnityEngine;

/// <summary>
/// 同步位置
/// </summary>
public class SyncPosition : MonoBehaviour {

}
