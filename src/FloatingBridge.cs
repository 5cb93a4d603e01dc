/*
 * Runs a column of FloatingStep children spaced gapDistance apart downward and swaying sideways.
 * Build adds or removes steps until there are count of them and lays them out. Start collects the
 * steps and limits breakable ones to a single sticker use. OnStepTaped, sent upward by a step,
 * raises targetRatio more for steps near the middle, and OnUnSteped sets it back to zero. Update
 * eases ratio toward that target and moves each step's rigidbody.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FloatingBridge : MonoBehaviour
{
    public int count = 3;
    public float maxVibrate = 2;
    public float minVibrate = 0.5f;
    public float vibrationTime = 2;
    GameObject step;
    private List<GameObject> steps = new List<GameObject>();
    public List<int> canBreakSteps = new List<int>();

    public string SE_on_sticked = "Play_PA_Ground";
    float ratio;
    public float gapDistance = 0.4f;
    public GameObject brokenParticle;
    public bool hide;
    Counter vibrationDuration;
    Vector3 originalPosition;
    float targetRatio;

    public void Hide()
    {
        for (int i = 0; i < steps.Count; i++)
        {
            steps[i].gameObject.SetActive(false);
        }
    }

    IEnumerator _Appear()
    {
        for (int i = 0; i < steps.Count; i++)
        {
            steps[i].gameObject.SetActive(true);
            yield return new WaitForSeconds(0.2f);
        }
    }

    public void Appear()
    {
        StartCoroutine(_Appear());
    }

    void Start()
    {
        vibrationDuration = new Counter(vibrationTime);
        vibrationDuration.Clamp();
        originalPosition = transform.position;

        FloatingStep[] components = GetComponentsInChildren<FloatingStep>();
        steps = new List<GameObject>();
        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                steps.Add(components[i].gameObject);
                // Indexes in canBreakSteps follow the order of GetComponentsInChildren. Each
                // listed step needs a Sticker child.
                if (canBreakSteps.Contains(i))
                {
                    steps[steps.Count - 1].GetComponentInChildren<Sticker>().limitTimes = 1;
                }
            }
        }
        if (brokenParticle)
        {
            brokenParticle.gameObject.SetActive(false);
        }

        GameLayerSet.SetLayer(gameObject, GameLayer.GameDecorate);
       
        if (hide)
        {
            Hide();
        }
    }

    public void Build()
    {
        FloatingStep[] components = GetComponentsInChildren<FloatingStep>();
        steps.Clear();
        if (components != null && components.Length > 0)
        {
            // The first existing step is the template for clones, so Build needs at least one step
            // already present.
            step = components[0].gameObject;
            for (int i = 0; i < components.Length; i++)
            {
                steps.Add(components[i].gameObject);
            }
            // Extra steps are removed from the end. Missing ones are cloned from the template
            // under its parent.
            while (steps.Count > count)
            {
                DestroyImmediate(steps[steps.Count - 1]);
                steps.RemoveAt(steps.Count - 1);
            }
            while (steps.Count < count && count>0)
            {
                steps.Add(GameObject.Instantiate(step, step.transform.parent));
                steps[steps.Count - 1].name = "FloatingStep";
            }
            for (int i = 0; i < steps.Count; i++)
            {
                steps[i].transform.localPosition = -1 * gapDistance * i * Vector3.up;
            }
        }
    }

    IEnumerator _PlayParticle(Vector3 pos)
    {
        // Turning the particle off and back on a frame later restarts it at the broken step.
        brokenParticle.gameObject.SetActive(false);
        yield return new WaitForEndOfFrame();
        brokenParticle.gameObject.SetActive(true);
        brokenParticle.transform.position = pos;
    }

    public void OnStepTaped(object sender)
    {
        GameObject go = sender as GameObject;
        int middle = steps.Count / 2;
        for (int i = 0; i < steps.Count; i++)
        {
            if (steps[i] == go)
            {
                MonoSingleton<SoundManager>.GetInstance().PlaySound(SE_on_sticked, steps[i]);
                // Distance from the middle scaled to 0..1. With 5 steps, middle is 2, so step 0
                // gives 1 and targetRatio 0; a single step is the middle and gives 0.
                float delta = (float)Mathf.Abs(i - middle) / (float)Mathf.Max(middle, 1);
                targetRatio = 1 - delta;
                if (canBreakSteps.Contains(i))
                {
                    steps[i].GetComponent<StepAreaEntity>().Step();
                    if (brokenParticle)
                    {
                        StartCoroutine(_PlayParticle(steps[i].transform.position));
                    }
                }
                break;
            }
        }
    }

    public void OnUnSteped()
    {
        targetRatio = 0;
    }

    void Update()
    {
        vibrationDuration.Tick(Time.deltaTime);
        if (vibrationDuration.IsExpired())
        {
            vibrationDuration.Reset();
        }

        int middle = steps.Count / 2;
        // ratio closes 5% of the gap to targetRatio each frame, so the sway builds up and fades
        // out smoothly.
        ratio += (targetRatio - ratio) * 0.05f;
        for (int i = 0; i < steps.Count; i++)
        {
            float delta = (float)Mathf.Abs(i - middle) / (float)Mathf.Max(middle, 1);
            delta = 1 - delta;
            // Example: with min 0.5, max 2 and ratio 1, the middle step (delta 1) sways 2 while an
            // end step sways 0.5. The sway is a sine wave along each step's right axis, one cycle
            // per vibrationTime.
            float vibrate = minVibrate + delta * (maxVibrate - minVibrate) * ratio;
            steps[i].GetComponent<Rigidbody2D>().MovePosition(originalPosition - gapDistance * i * steps[i].transform.up + steps[i].transform.right * vibrate * Mathf.Sin(2 * Mathf.PI * vibrationDuration.Percent()));
        }
    }
}
