/*
 * GoShop waits 0.6 seconds on a coroutine, then dispatches the ShowShop event.
 */
using UnityEngine;
using System.Collections;

public class ShopBrick : MonoBehaviour {
    private WaitForSeconds delay = new WaitForSeconds(0.6f);

	public void GoShop() {
        StartCoroutine(_GoShop());
	}

	private IEnumerator _GoShop() {
		yield return delay;
		Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.ShowShop);
	}
}
