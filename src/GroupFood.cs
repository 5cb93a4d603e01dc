/*
 * Runs a set of Food objects as one group with a timed bonus. Start collects the foods and takes
 * them over so eaten ones are only deactivated. It can add staggered magnets, sorts the foods for
 * wave animations and calls Reveal, which activates them; a group under a Drop parent is burst
 * outward first. The first Consume or Activate starts the time limit and the hint lights. When
 * every food is eaten in time with enough points, _Bonus replays each food's score and destroys
 * the group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GroupFood : CopyableBase
{
    public float timeLimit = 5f;
    Counter timeDuration;
    /// <summary>
    /// Points needed for the bonus; zero or below becomes the number of foods in Start.
    /// </summary>
    public int pointLimit = -1;
    int point = 0;
    bool activated = false;
    bool hinted = false;
    bool finalCall;

    public bool animate = false;
    public float animationGapTime = 5f;
    private float unitAnimationGapTime = 0.3f;

    public bool bonus = true;
    public bool magnet = false;
    public float magnetDelayUnitTime = 0.05f;

    public bool dropAnimate = true;
    private float dropAnimationTime = 0.5f;

    public List<Food> foods = new List<Food>();

    Counter animationDuration;

    public SortType sortType;

    Vector3 center = Vector3.zero;

    /// <summary>
    /// Foods not yet eaten; Consume removes entries, and the bonus needs this list to be empty.
    /// </summary>
    List<Food> copys;
    bool fromDrop = false;

    WaitForSeconds unitGapWaitSeconds;
    WaitForSeconds timeLimitWaitSeconds;
    WaitForSeconds checkWallSeconds;

    public override void Copy(CopyableBase copy)
    {
        base.Copy(copy);

        if (copy)
        {
            GroupFood f = copy.GetComponent<GroupFood>();
            if (f)
            {
                this.timeLimit = f.timeLimit;
                this.pointLimit = f.pointLimit;
                this.animationGapTime = f.animationGapTime;
                this.unitAnimationGapTime = f.unitAnimationGapTime;
                this.animate = f.animate;
                this.bonus = f.bonus;
                this.sortType = f.sortType;
                this.magnet = f.magnet;
            }
        }
    }
    void Start()
    {
        timeDuration = new Counter(timeLimit);
        timeDuration.Clamp();
        animationDuration = new Counter(animationGapTime);
        animationDuration.Clamp();

        // A group under a parent whose name contains Drop is treated as dropped: it stays unsorted
        // and is revealed with a burst.
        fromDrop = transform.parent && transform.parent.name.Contains("Drop");

        unitGapWaitSeconds = new WaitForSeconds(this.unitAnimationGapTime);
        timeLimitWaitSeconds = new WaitForSeconds(this.timeLimit);
        checkWallSeconds = new WaitForSeconds(this.dropAnimationTime);

        if (foods.Count == 0)
        {
            Food[] fs = GetComponentsInChildren<Food>();
            if (fs != null)
            {
                for (int i = 0; i < fs.Length; i++)
                {
                    foods.Add(fs[i]);
                }
            }
        }

        for (int i = 0; i < foods.Count; i++)
        {
            foods[i].group = this;
            // Eaten members must still exist so _Bonus can call Rebouns on every entry of foods.
            foods[i].destruct = false;

            if (magnet)
            {
                Magnet m = foods[i].gameObject.AddComponent<Magnet>();
                // Magnet delays rise with the index: at 0.05, food 0 starts at once and food 4
                // after 0.2 s.
                m.delay = this.magnetDelayUnitTime * i;
                m.center = this.transform.position;
            }
        }

        center = transform.position;

        // do not sort before revaling
        if (!fromDrop)
        {
            if (sortType == SortType.ByXPosition
                || sortType == SortType.ByXPositionReverse)
            {
                foods.Sort(SortByX);

                if (sortType == SortType.ByXPositionReverse)
                {
                    foods.Reverse();
                }
            }

            if (sortType == SortType.ByYPosition
                || sortType == SortType.ByYPositionReverse)
            {
                foods.Sort(SortByY);
                if (sortType == SortType.ByYPositionReverse)
                {
                    foods.Reverse();
                }
            }

            if (sortType == SortType.ByClockWise
                || sortType == SortType.ByClockWiseReverse)
            {
                foods.Sort(SortByClockWise);

                if (sortType == SortType.ByClockWiseReverse)
                {
                    foods.Reverse();
                }
            }
        }

        if (pointLimit <= 0)
        {
            // With the default -1 the limit becomes the food count, which eating every food
            // reaches because each eat scores at least 1.
            pointLimit = foods.Count;
        }


        copys = new List<Food>(foods.ToArray());
        
        Reveal();
    }

    private int SortByY(Food a, Food b)
    {
        // Sorts descending, highest first. The difference is truncated to int, so foods less than
        // one unit apart compare as equal and get no set order.
        return (int)(b.transform.position.y - a.transform.position.y);
    }
    private int SortByX(Food a, Food b)
    {
        // Sorts descending, rightmost first, so ByXPosition runs right to left and its reverse
        // left to right; gaps under one unit truncate to equal.
        return (int)(b.transform.position.x - a.transform.position.x);
    }
    private int SortByClockWise(Food a, Food b)
    {
        Vector3 p1 = a.transform.position - center;
        Vector3 p2 = b.transform.position - center;
        // The angle is measured clockwise from straight up around the group centre, 0 to 360, so
        // the order starts straight up.
        float t1 = (450 - Mathf.Atan2(p1.y,p1.x) * Mathf.Rad2Deg) % 360;
        float t2 = (450 - Mathf.Atan2(p2.y,p2.x) * Mathf.Rad2Deg) % 360;
        // Example: straight up gives atan2 90° and (450 - 90) % 360 = 0; right gives 450 % 360 =
        // 90; below gives 180. The order is therefore up, right, down, with angles cut to whole
        // degrees.
        return (int)(t1-t2);
    }

    public void Reveal()
    {
        // Rebuilt from foods, so Reveal puts every member, eaten or not, back into the uneaten
        // list and activates it.
        copys = new List<Food>(foods.ToArray());

        for (int i = 0; i < copys.Count; i++)
        {
            copys[i].gameObject.SetActive(true);
            if (fromDrop)
            {
                GameLayerSet.SetLayer(copys[i].gameObject, GameLayer.GameUI);

                Vector3 oldpos = copys[i].gameObject.transform.position;
                // Each dropped food starts halfway toward the centre and springs back out: from
                // (4, 0) with centre (0, 0), it begins at (2, 0) and returns to (4, 0) over 0.5 s.
                Vector3 newpos = center - oldpos;
                newpos *= 0.5f;
                newpos.z = 0;

                // Dropped foods can't be eaten until EnableFoods clears this flag 0.35 s later.
                copys[i].disabled = true;

                copys[i].gameObject.transform.position += newpos;

                if (dropAnimate)
                {
                    iTween.MoveTo(copys[i].gameObject, iTween.Hash(
                    "position", oldpos,
                    "time", this.dropAnimationTime,
                    "easetype", iTween.EaseType.spring
                    ));
                }
            }
        }

        StartCoroutine(EnableFoods());
        if (fromDrop)
        {
            StartCoroutine(CheckWall());
        }
    }

    IEnumerator CheckWall()
    {
        yield return this.checkWallSeconds;
        for (int i = 0; i < copys.Count; i++)
        {
            if (copys[i] == null) { continue; }
            if (fromDrop)
            {
                // Casts from the camera through the food's screen point against the Terrain and
                // Default layers, up to 100 units. A solid Ferr2D_Path collider there gives the
                // food a Magnet toward the group's position.
                Ray ray = MonoSingleton<CameraManager>.GetInstance().mainCamera.ScreenPointToRay(
                    MonoSingleton<CameraManager>.GetInstance().mainCamera.WorldToScreenPoint(copys[i].transform.position));

                int layerMask = (1 << LayerMask.NameToLayer("Terrain"))
                    | (1 << LayerMask.NameToLayer("Default"));

                RaycastHit2D hit2d = Physics2D.GetRayIntersection(ray, 100f, layerMask);

                if (hit2d)
                {
                    if (hit2d.collider && !hit2d.collider.isTrigger && hit2d.collider.GetComponent<Ferr2D_Path>())
                    {
                        Magnet mm = copys[i].gameObject.AddComponent<Magnet>();
                        mm.center = this.transform.position;
                    }
                }
            }
        }
    }

    IEnumerator EnableFoods()
    {
        // waitSeconds comes from a field initializer, so it is set before Start reaches Reveal;
        // every member is enabled here, not only dropped ones.
        yield return waitSeconds;
        for (int i = 0; i < copys.Count; i++)
        {
            if (copys[i] == null) { continue; }
            copys[i].disabled = false;
        }
    }

    public void Hide()
    {
        for (int i = 0; i < copys.Count; i++)
        {
            copys[i].gameObject.SetActive(false);
        }
    }

    public void Activate()
    {
        activated = true;
        point = 0;
        timeDuration.Reset();
    }

    public void Consume(Food food, int score)
    {
        if (copys.Contains(food))
        {
            copys.Remove(food);
        }

        if (!activated && bonus)
        {
            animationDuration.duration = animationDuration.length;
        }
        
        activated = true;
        point += score;

        food.Record(score);

        // The bonus needs all foods eaten, the timer unexpired and the points at the limit;
        // otherwise the points still reachable are checked.
        if (bonus && copys.Count == 0 && !timeDuration.IsExpired() && point >= pointLimit)
        {
            Bonus(food.transform.position);
            return;
        }
        {
            // Counts 1 per Both food and 5 per other type, the most OnEat can give. Example: limit
            // 10, points 3, with a Both and a Cat left, gives 6 < 7, so the hint lights and every
            // coroutine on the group stop.
            int delta = pointLimit - point;
            int recoveryScore = 0;
            for (int i = 0 ; i < copys.Count; i++)
            {
                if (copys[i].type == FoodType.Both)
                {
                    recoveryScore += 1;
                }
                else
                {
                    recoveryScore += 5;
                }
            }

            if (recoveryScore < delta && bonus)
            {
                StopAllCoroutines();
                RemoveAllLight();
            }
        }
    }

    void RemoveAllLight()
    {
        for (int i = 0; i < lights.Count; i++)
        {
            if (lights[i])
            {
                Destroy(lights[i]);
            }
        }
        lights.Clear();
    }

    public void Bonus(Vector3 position)
    {
        StartCoroutine(_Bonus(position));
    }

    WaitForSeconds waitSeconds = new WaitForSeconds(0.35f);
    WaitForSeconds waitBonusSeconds = new WaitForSeconds(0.3f);
    WaitForSeconds waitBonusHintSeconds = new WaitForSeconds(0.1f);
    WaitForSeconds waitBonusDelaySeconds = new WaitForSeconds(0.4f);
    WaitForSeconds oneSecondsDelay = new WaitForSeconds(1f);

    List<GameObject> lights = new List<GameObject>();

    IEnumerator _Bonus(Vector3 position)
    {
        yield return this.waitBonusSeconds;

        // Timing: wait 0.3 s, show the great effect at the last eaten food, wait 0.4 s, then one
        // Rebouns every 0.1 s from the last food to the first. Three foods take about 1 s before
        // the group is destroyed.
        int cnt = foods.Count - 1;

        GameObject great = GameObject.Instantiate<GameObject>(EffectLib.GetInstance().greatPrototype);
        great.transform.parent = null;
        great.transform.position = position;
        great.transform.localScale = Vector3.one;

        MonoSingleton<SoundManager>.GetInstance().PlaySound(MonoSingleton<Player>.GetInstance().SE_player_gainGreat, this.gameObject);

        yield return this.waitBonusDelaySeconds;

        while (cnt >= 0)
        {
            yield return this.waitBonusHintSeconds;
            foods[cnt].Rebouns();
            cnt -= 1;
        }

        Destroy(this.gameObject);
    }

    IEnumerator _Animate(float time = 2f)
    {
        // Animates one food every 0.3 s in list order, so sortType sets the direction of the wave.
        int cnt = foods.Count;
        int index = 0;

        while (cnt > 0)
        {
            cnt -= 1;

            yield return this.unitGapWaitSeconds;

            if (foods[index] != null)
            {
                foods[index].Animate(time);
            }

            index += 1;
        }
    }

    void _AnimateWithNoGap(float time = 2f)
    {
        int cnt = foods.Count;
        int index = 0;

        while (cnt > 0)
        {
            cnt -= 1;

            if (foods[index] != null)
            {
                foods[index].Animate(time);
            }

            index += 1;
        }
    }
    IEnumerator _FinalCall()
    {
        // Three 0.6 s punches of all foods at once, one second apart, mark the last seconds.
        _AnimateWithNoGap(0.6f);
        yield return this.oneSecondsDelay;
        _AnimateWithNoGap(0.6f);
        yield return this.oneSecondsDelay;
        _AnimateWithNoGap(0.6f);
    }
    IEnumerator _Hint()
    {
        GameObject go = null; 
        lights.Clear();
        // One light per uneaten food, parented to it and nudged 0.1 along z. Its colour change
        // runs over timeLimit, and all lights are removed after timeLimit.
        for (int i = 0; i < copys.Count; i++)
        {
            go = GameObject.Instantiate<GameObject>(EffectLib.GetInstance().lightPrototype, copys[i].transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localPosition += Vector3.forward * 0.1f;
            go.GetComponent<SpriteColorChange>().time = timeLimit;
            go.GetComponent<SpriteColorChange>().circleTime = (int)timeLimit;
            go.GetComponent<SpriteColorChange>().Change();
            lights.Add(go);
        }

        yield return this.timeLimitWaitSeconds;
        RemoveAllLight();
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        if (activated)
        {
            if (bonus)
            {
                // Truncated seconds left: length 5 with duration 3.4 gives 1, which falls within
                // the final-call threshold of 2.
                int secondsLeft = (int)(timeDuration.length - timeDuration.duration);
                {
                    if (!hinted && copys.Count > 0)
                    {
                        hinted = true;
                        StartCoroutine(_Hint());
                    }

                }

                // Lights must still exist, so a group whose bonus became unreachable gets no final
                // call; finalCall keeps it to a single run.
                if (secondsLeft <= 2 && !finalCall && lights.Count > 0)
                {
                    finalCall = true;
                    StartCoroutine(_FinalCall());
                }
            }
            timeDuration.Tick(Time.deltaTime);
        }

        // The idle wave runs every animationGapTime only until the hint starts, and only when the
        // group centre is on screen.
        if (animate)
        {
            if (!hinted)
            {
                animationDuration.Tick(Time.deltaTime);
                if (animationDuration.IsExpired())
                {
                    animationDuration.Reset();
                    if (MonoSingleton<CameraManager>.GetInstance().IsPositionInViewPort(this.center))
                    {
                        StartCoroutine(_Animate());
                    }
                }
            }
        }
    }
}
