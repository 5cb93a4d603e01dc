/*
 * Handles the monkey king losing its hat. DropHat shows the hat under this object and sets its
 * Drop animation. It then spawns an angry monkey through the spawner, gives it this archer body's
 * scale and the jump target, starts its jump, and destroys the archer child.
 */
using UnityEngine;
using System;

[Serializable]
public class MonkeyKing : CopyableBase
{
	public GameObject hat;

	public GameObject jumpPosition;

	public Spawner spawner;

	public override void Copy(CopyableBase copy)
	{
		base.Copy(copy);

		// Only jumpPosition is taken from the source, and only when the source has a MonkeyKing.
		if (copy)
		{
			MonkeyKing monkeyKing = copy.GetComponent<MonkeyKing>();

			if (monkeyKing)
			{
				jumpPosition = monkeyKing.jumpPosition;
			}
		}
	}

	void Start()
	{
	
	}

	void Update()
	{
	
	}

	public void DropHat()
	{
		hat.gameObject.SetActive(true);
		hat.transform.parent = gameObject.transform;
		hat.GetComponent<Animator>().SetBool("Drop",true);

		if (spawner)
		{
			GameObject monkey = spawner.ExcuteImmediately();
			monkey.GetComponent<MonkeyKingAngry>().body.transform.localScale = GetComponentInChildren<ArcherEntity>().bodyGameObject.transform.localScale;
			monkey.GetComponent<MonkeyKingAngry>().jumpPosition = jumpPosition;
			monkey.GetComponent<MonkeyKingAngry>().Jump();
		}

		Destroy(GetComponentInChildren<ArcherEntity>().gameObject);
	}
}
