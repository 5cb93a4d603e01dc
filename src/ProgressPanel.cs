/*
 * Shows level progress. A label gives the total percent, while a fill bar and an indicator ease
 * toward that percent every frame. Up to four boss markers sit along the bar. The panel opens and
 * closes on ShowProgress and HideProgress. A BossClear event sets needAnim, so the next Refresh
 * animates the marker just cleared. Taps on the axis button are gated by time since Show: under
 * 0.3 s they are ignored, from 0.3 s they refresh the markers, and from 1 s they close the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ProgressPanel : Panel<ProgressPanel>
{
    public Text progressLabel;
    public Image progressImage;
    public Button axisButton;
    public RectTransform indicator;
    public List<GameObject> specials = new List<GameObject>();
    public GameObject particle;
    /// <summary>
    /// This is half the bar's travel. The indicator runs from -indicatorWidth at 0% to
    /// +indicatorWidth at 100%.
    /// </summary>
    public float indicatorWidth = 296;
    public float iconWidth = 300;
    private float time = 0;
    /// <summary>
    /// BossClear sets this flag, and the next Refresh reads it and clears it.
    /// </summary>
    private bool needAnim = false;

    public override void Init()
    {
        base.Init();
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.HideProgress, Hide);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.ShowProgress, Show);
        GameEventSystem.GetInstance().AddEventListener(SystemEventType.BossClear, OnBossClear);
        EventTriggerListener.Get(axisButton.gameObject).onDown += OnTapPress;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        EventTriggerListener.Get(axisButton.gameObject).onDown -= OnTapPress;
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.BossClear, OnBossClear);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.HideProgress, Hide);
        GameEventSystem.GetInstance().RemoveEventListener(SystemEventType.ShowProgress, Show);
        
    }

    void OnBossClear(GameEvent evt)
    {
        needAnim = true;
    }

    void Tapped()
    {
        // If the game has not ended, the current segment, if any, moves to its checkpoint
        // transition and the music switches. If it has ended, GameWin is dispatched. Either way
        // the panel hides.
        if(!GameFrameWork.GetInstance().end)
        {
            if(ProcedureManager.GetInstance().GetCurrentSegment())
            {
                ProcedureManager.GetInstance().GetCurrentSegment().TransitionCheckPointer();
            }
            SoundManager.GetInstance().SwitchBgm("Menu");
        }
        else
        {
            GameEventSystem.GetInstance().DispatchEvent(SystemEventType.GameWin);
        }
        Hide();
    }

    void OnTapPress(GameObject go)
    {
        if (time >= 1f)
        {
            Tapped();
        } 
        else if(time >= 0.3f)
        {
            Refresh();
        }
    }

    public override void Hide()
    {
        base.Hide();
    }

    void PlayParticle(GameObject obj)
    {
        ParticleSystem[] emitters = obj.GetComponentsInChildren<ParticleSystem>(true);
        if (emitters != null && emitters.Length > 0)
        {
            for (int j = 0; j < emitters.Length; j++)
            {
                emitters[j].Stop(true);
                emitters[j].Play(true);
            }
        }
    }
    public override void Show()
    {
        base.Show();
        // Resetting the timer here restarts the 0.3 s and 1 s tap thresholds on every Show.
        time = 0;
        if(particle)
        {
            PlayParticle(particle);
        }
        Refresh();
    }

    void Refresh()
    {
        // The cast truncates, so 0.999 shows 99%. Once the game has ended the label is forced to
        // 100%.
        int percent = (int)(ProcedureManager.GetInstance().GetTotalPercent() * 100f);
        if (GameFrameWork.GetInstance().end)
        {
            percent = 100;
        }
        progressLabel.text  = percent + "%";
        float start = -iconWidth;
        int remain = ProcedureManager.GetInstance().GetRemainBossCnt();
        // The count is fixed at four, so markers from index 4 up are hidden.
        int count = 4;
        for (int i = 0; i < specials.Count; i++)
        {
            specials[i].gameObject.SetActive(i < count);
            if (specials[i].activeInHierarchy)
            {
                ProgressItem item = specials[i].GetComponent<ProgressItem>();
                float bossPercent = ProcedureManager.GetInstance().GetBossSegPercent(i);
                Debug.Log("Show Progress i " + i + " needAnim:" + needAnim +" remain:" + remain);
                // Marker i is finished when i < count - remain. With remain 1, markers 0–2 are
                // finished. Only marker count - remain - 1 (index 2 here) plays the delayed
                // animation, and only when needAnim is set.
                item.Finish(i < count - remain, needAnim && i + 1 == count - remain);
                // x = -iconWidth + 2 * iconWidth * bossPercent. With iconWidth 300 and bossPercent
                // 0.25, x = -150.
                item.GetComponent<RectTransform>().anchoredPosition = new Vector2(start + iconWidth * 2f * (bossPercent), item.GetComponent<RectTransform>().anchoredPosition.y);
            }
        }
        needAnim = false;
    }

    void Update()
    {
        float percent = ProcedureManager.GetInstance().GetTotalPercent();
        // Each frame closes 4% of the remaining gap, so the bar eases toward the target rather
        // than jumping. The speed depends on frame rate.
        progressImage.fillAmount += (percent - progressImage.fillAmount) * 0.04f;
        float start = -indicatorWidth;
        float end = start + indicatorWidth * 2f * percent;
        Vector2 pos = new Vector2(end, indicator.anchoredPosition.y);
        indicator.anchoredPosition += (pos - indicator.anchoredPosition) * 0.04f;

        time += Time.deltaTime;
    }
}
