#pragma warning disable 0618
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bonus type when player break this brick.Only support one bonus.
/// </summary>
public enum BonusType
{
	/// <summary>
	/// Drops starts at 1, so default(BonusType) is 0 and matches neither named value.
	/// </summary>
	Drops = 1,
	Hitpoint
}

/// <summary>
/// The bricks will break when Player contact with it.
/// TypeBrick can be tagged a food type to add icecream. Switching between multiple bricks like a Logic Gate.
/// </summary>
public class TypeBrick : Brick
{
	/// <summary>
	/// The food type this brick contributes.
	/// </summary>
	public FoodType type;
	/// <summary>
	/// We have two broken appearance for right or wrong types.
	/// </summary>
	public GameObject brokenUnRightState;
	public BonusType bonusType;
	public string SE_tapRight;
	public string SE_tapWrong;
    WaitForSeconds waitSeconds = new WaitForSeconds(0.5f);
    /// <summary>
    /// The effect prefabs are static and loaded once, then shared by every TypeBrick instance.
    /// </summary>
    static GameObject correctEffect, uncorrectEffect, catEffect, dogEffect;

	void Awake(){
		realHitPoint = hitPoint;
		brokenState.gameObject.SetActive(false);
		brokenUnRightState.gameObject.SetActive(false);
		if(correctEffect == null){
			correctEffect = Resources.Load ("Prefabs/Effect/HasPoint") as GameObject;
		}
		if(uncorrectEffect == null){
			uncorrectEffect = Resources.Load ("Prefabs/Effect/NoPoint") as GameObject;
		}
		if (catEffect == null) {
			catEffect = Resources.Load("Prefabs/Effect/CatPoint") as GameObject;
		}
		if(dogEffect == null){
			dogEffect = Resources.Load("Prefabs/Effect/DogPoint") as GameObject;
		}
	}

	/// <summary>
	/// This method was inovked when player break this brokenUnRightState
	/// </summary>
	public override void Broken()
	{
		realHitPoint = 0;
		normalState.gameObject.SetActive(false);
		brokenState.gameObject.SetActive(true);
		brokenUnRightState.gameObject.SetActive(false);
	}

	public void AddScore(bool isRight){
		if (isRight) {
			MonoSingleton<SoundManager>.GetInstance ().PlaySound(SE_brick_hit,gameObject);
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_tapRight, gameObject);
			if (this.bonusType == BonusType.Drops) {
				BrokenDrop ();
				_AddRight ();
			} else {
				// Only a non-Drops bonus fires OnBroken here. The Drops path relies on BrokenDrop.
				EventDelegate.Execute (OnBroken);
				StartCoroutine (_AddScore ());
			}
		} else {
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_tapWrong,gameObject);
			_AddNoRight();
		}
	}

	void _AddNoRight(){
		GameObject effect = Instantiate(uncorrectEffect);
		effect.transform.parent = null;
		effect.transform.position = this.transform.position;
		effect.transform.localScale = Vector3.one;
	}

	void _AddRight(){
		GameObject effect = Instantiate(correctEffect);
		effect.transform.parent = null;
		effect.transform.position = this.transform.position;
		effect.transform.localScale = Vector3.one;
	}

	IEnumerator _AddScore(){
		// This branch runs only when bonusType is the unnamed value 0. Types other than Cat and
		// Dog wait one frame, then still spawn the dog effect.
		if (bonusType == default(BonusType)) {
			if (type != FoodType.Cat && type != FoodType.Dog) {
				yield return 0;
			}
			GameObject effect = Instantiate (type == FoodType.Cat?catEffect:dogEffect);
			effect.transform.parent = null;
			effect.transform.position = this.transform.position;
			effect.transform.localScale = Vector3.one;
			AddParticle();
			yield return waitSeconds;
			// The score is added in three steps of 5, each 0.5 s apart, for 15 points over 1.5 s.
			Singleton<ScoreManager>.GetInstance ().AddScore (5, this.transform.position);
			yield return waitSeconds;
			Singleton<ScoreManager>.GetInstance ().AddScore (5, this.transform.position);
			yield return waitSeconds;
			Singleton<ScoreManager>.GetInstance ().AddScore (5, this.transform.position);
		} else if (bonusType == BonusType.Hitpoint) {
			GameObject effect = Instantiate (Resources.Load("Prefabs/Effect/HpPoint")) as GameObject;
			effect.transform.parent = null;
			effect.transform.position = this.transform.position;
			effect.transform.localScale = Vector3.one;
			yield return new WaitForSeconds(0.5f);
			// The Hitpoint bonus restores 1 HP to the player after 0.5 s.
			MonoSingleton<Player>.GetInstance ().Recover(1,this.gameObject);
		}
	}

	public override void Break()
	{
		bool isRight = true;
        // Only Cat and Dog bricks check the player's preferred type. Every other type is always
        // treated as right.
        if (type == FoodType.Cat || type == FoodType.Dog)
        {
            if (MonoSingleton<Player>.GetInstance().GetUnLockedHeader<Header>().preferred != type)
            {
                isRight = false;
            }
        }
		// A brick that is already broken only plays the ground sound at the locked header and
		// counts no further hits.
		if (realHitPoint <= 0) {
			// Give a brick broken sound
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (MonoSingleton<Player>.GetInstance ().SE_player_ground, 
				MonoSingleton<Player>.GetInstance ().GetLockedHeader<Header> ().gameObject);
			return;
		}
        realHitPoint--;
        if (realHitPoint <= 0)
        {
			normalState.gameObject.SetActive(false);
			// The right and wrong broken graphics are mutually exclusive, chosen by isRight.
			brokenState.gameObject.SetActive(isRight);
			brokenUnRightState.gameObject.SetActive(!isRight);
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_brick_broken, this.gameObject);
			Shake ();
			if (isRight) {
				iTween.PunchScale (brokenState, new Vector3(1,1,0), 1);
			} else {
				iTween.PunchScale (brokenUnRightState, new Vector3(1,1,0), 1);
			}
			AddScore (isRight);
        }
        else
        {
			// A hit that does not break the brick still drops items when the bonus is Drops.
			if (this.bonusType == BonusType.Drops) {
				HitDrop ();
			}
			Shake ();
			MonoSingleton<SoundManager>.GetInstance ().PlaySound (SE_brick_hit, this.gameObject);
			iTween.PunchScale (normalState, new Vector3(1,1,0), 1);
        }
	}

	public override void Copy (CopyableBase copy)
	{
		base.Copy (copy);
		if(copy){
			TypeBrick brick = copy.GetComponent<TypeBrick> ();
			if (brick) {
				type = brick.type;
				bonusType = brick.bonusType;
			}
		}
	}
}
