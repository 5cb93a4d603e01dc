/*
 * Drops a new dot on the given DynamicPath at this object's position each time its rate timer
 * expires, then restarts the timer.
 */
using UnityEngine;

public class DynamicPathProduce : MonoBehaviour
{

    public DynamicPath path;
    public float rate = 1.0f;

    private Counter rateDuration;

    void Start()
    {
        this.rateDuration = new Counter(this.rate);
    }

    void Update()
    {
        this.rateDuration.Tick(Time.deltaTime);
        if (this.rateDuration.IsExpired())
        {
            this.rateDuration.Reset();
            this.path.Generate(this.transform.position);
        }
    }
}
