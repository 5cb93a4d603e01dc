/*
 * A Creature that triggers a Jump animation when Enter is called and, on FinalDrop, has its
 * ArcherEntity shoot at the player's locked header collider.
 */
using UnityEngine;

public class Shop : Creature {
	public void Enter() {
		Animator a = GetComponentInChildren<Animator>();
		if (a) {
			a.SetTrigger("Jump");
		}
	}

	public void FinalDrop() {
		if (GetComponent<ArcherEntity>()) {
			GetComponent<ArcherEntity>().Shoot(MonoSingleton<Player>.GetInstance().GetLockedHeader<Header>().GetComponent<Collider2D>());
		}
	}
}
