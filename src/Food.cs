/*
 * Collectible that scores when a player head or chain touches it, either alone or as a member of a
 * GroupFood. OnEat picks score and sound from whether the food's type matches the head's preferred
 * type. It then spawns a particle, reports to its group, and destroys or deactivates itself.
 * Update plays an idle punch for ungrouped food on screen, and in skate mode after a loop adds a
 * Magnet to visible food.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public GameObject particle;
    public bool destruct = true;
    public FoodType type;
    Vector3 originalScale = Vector3.one;
    Vector3 shakeScale = new Vector3(0.1f, 0.1f, 0f);
    public float animationGapTime = 5f;
    Counter animationDuration;
    [HideInInspector]
    public int guid;
    [HideInInspector]
    public GroupFood group;
    [HideInInspector]
    public bool disabled = false;
    /// <summary>
    /// Score from the last OnEat, stored by the group through Record so Rebouns can grant it again.
    /// </summary>
    int recordScore = 0;

    void Awake()
    {
        animationDuration = new Counter(animationGapTime);
        originalScale = this.transform.localScale;
        GameLayerSet.SetLayer(gameObject, GameLayer.GameFood);
    }

    void Update()
    {
        // Grouped foods skip this idle animation; GroupFood has its own animation for its members.
        if (group == null && animationDuration != null)
        {
            animationDuration.Tick(Time.deltaTime);
            if (animationDuration.IsExpired())
            {
                animationDuration.Reset();
                if (MonoSingleton<CameraManager>.GetInstance().IsPositionInViewPort(transform.position))
                {
                    Animate();
                }
            }
        }

        if (MonoSingleton<ProcedureManager>.GetInstance().looped && MonoSingleton<MiniGameManager>.GetInstance().IsInSkate())
        {
            if (MonoSingleton<CameraManager>.GetInstance().IsPositionInViewPort(transform.position))
            {
                // The Magnet is added only once per food. The parent FlyingFood is switched off
                // because its Update would otherwise keep setting this food's local position every
                // frame.
                if (this.GetComponent<Magnet>() == null)
                {
                    Magnet m = this.gameObject.AddComponent<Magnet>();
                    m.speedRatio = 2f;

                    if (this.GetComponentInParent<FlyingFood>())
                    {
                        this.GetComponentInParent<FlyingFood>().enabled = false;
                    }
                }
            }
        }
    }

    public void Animate(float time = 2f)
    {
        iTween.PunchScale(gameObject, shakeScale, time);
        float angle = Random.Range(0f, 1f) <= 0.5f ? 10f : -10f;
        iTween.PunchRotation(gameObject, new Vector3(0f, 0f, angle), time);
    }

    public void Record(int score)
    {
        recordScore = score;
    }
    public void Rebouns()
    {
        ScoreManager.GetInstance().AddScore(recordScore, this.transform.position);
        MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_gainPrepered, this.gameObject);
    }

    public virtual void OnEat(Header header)
    {
        if (disabled) { return; }

        int score = 0;
        // Score rules: matching the head's preferred type gives 5; an unpreferred Cat or Dog gives
        // 1 with Eat(false); any other type gives 1 with Eat(true) and the cookie event.
        if (type == header.preferred)
        {
            score = 5;
            header.Eat(true);
            MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_gainPrepered, this.gameObject);
            if (type == FoodType.Cat)
            {
                AchievementManager.GetInstance().TriggerEvent(AchievementEvent.CollectFish, this.gameObject);
            }
            else if (type == FoodType.Dog)
            {
                AchievementManager.GetInstance().TriggerEvent(AchievementEvent.CollectBone, this.gameObject);
            }
        }
        else
        {
            if (type == FoodType.Cat || type == FoodType.Dog)
            {
                header.Eat(false);
                score = 1;
            }
            else
            {
                AchievementManager.GetInstance().TriggerEvent(AchievementEvent.CollectCookie, this.gameObject);
                header.Eat(true);
                score = 1;
            }
            MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_gainFood, this.gameObject);
        }

        if (particle)
        {
            GameObject go = Instantiate<GameObject>(particle);
            go.transform.parent = null;
            go.transform.position = this.transform.position;
        }

        // This is set before the group and destruction steps, so a trigger that fires again can't
        // eat the same food twice.
        disabled = true;

        if (group)
        {
            group.Consume(this, score);
        }

        ScoreManager.GetInstance().AddScore(score, this.transform.position);

        // GroupFood clears destruct for its members, so they are only deactivated and stay
        // reachable from the group's list.
        if (destruct)
        {
            Destroy(this.gameObject, 0.0f);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (disabled) { return; }
        if (!this.gameObject.activeInHierarchy) { return; }

        // Both the enter and stay handlers eat, so food already overlapping when re-enabled is
        // still eaten. A solid collider under a Header uses that head, and anything on the Chain
        // layer feeds the player's unlocked head.
        if (!collider.isTrigger && collider.GetComponentInParent<Header>())
        {
            OnEat(collider.GetComponentInParent<Header>());
        }
        else if (collider.gameObject.layer == LayerMask.NameToLayer("Chain"))
        {
            OnEat(Player.GetInstance().GetUnLockedHeader<Header>());
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (disabled) { return; }
        if (!this.gameObject.activeInHierarchy) { return; }

        if (!collider.isTrigger && collider.GetComponentInParent<Header>())
        {
            OnEat(collider.GetComponentInParent<Header>());
        }
        else if (collider.gameObject.layer == LayerMask.NameToLayer("Chain"))
        {
            OnEat(Player.GetInstance().GetUnLockedHeader<Header>());
        }
    }
}
