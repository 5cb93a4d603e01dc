/*
 * Mirrors the object horizontally by negating originalScale.x so it faces its movement or a given
 * point, and revert inverts the result. Update samples movement every recordRate seconds and flips
 * only after the x position has moved more than 0.2 since the last flip check.
 */
using UnityEngine;

public class FlipFace : MonoBehaviour
{
    public bool revert;
    Vector3 originalScale;
    Vector3 lastTimePosition;
    Counter recordDuration;
    public float recordRate = 0.1f;

    void Awake()
    {
        recordDuration = new Counter(recordRate);
        originalScale = transform.localScale;
        lastTimePosition = transform.position;
    }

    void OnEnable()
    {
        lastTimePosition = transform.position;
        Check();
    }

    public void FaceTo(Vector3 position)
    {
        // A point to the right gives the original scale, and a point to the left gives the
        // mirrored scale.
        if (transform.position.x < position.x)
        {
            transform.localScale = originalScale;
        }
        if (transform.position.x > position.x)
        {
            transform.localScale = new Vector3(originalScale.x * -1, originalScale.y, originalScale.z);
        }

        if (revert)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
    }

    void Check()
    {
        // Moving left mirrors and moving right restores. revert negates only when the x position
        // changed, so a stationary object keeps its scale.
        bool isChange = false;
        if (transform.position.x < lastTimePosition.x)
        {
            isChange = true;
            transform.localScale = new Vector3(originalScale.x * -1, originalScale.y, originalScale.z);
        }
        if (transform.position.x > lastTimePosition.x)
        {
            isChange = true;
            transform.localScale = originalScale;
        }

        if (revert && isChange)
        {
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        lastTimePosition = transform.position;
    }

    void Update()
    {
        recordDuration.Tick(Time.deltaTime);
        if (recordDuration.IsExpired())
        {
            recordDuration.Reset();
            // lastTimePosition changes only inside Check, so small drifts add up until they pass
            // 0.2.
            if (Mathf.Abs(lastTimePosition.x - transform.position.x) > 0.2f)
            {
                Check();
            }
        }
    }
}
