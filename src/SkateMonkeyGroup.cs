/*
 * Pauses the paths of every child Car for pauseTime seconds and then resumes them. Pause starts
 * the wait, and Update counts it down and calls Resume.
 */
using UnityEngine;
using IXSANIX;

public class SkateMonkeyGroup : MonoBehaviour
{
    public float pauseTime = 0.5f;
    private Counter pauseDuration;
    private bool inPause;

    private void Start()
    {
        pauseDuration = new Counter(pauseTime);
    }

    private void Update()
    {
        if (inPause)
        {
            pauseDuration.Tick(Time.deltaTime);
            if (pauseDuration.IsExpired())
            {
                inPause = false;
                Resume();
            }
        }
    }

    public void Pause()
    {
        inPause = true;
        // Each Pause resets the counter, so the wait is measured from the latest call.
        pauseDuration.Reset();
        Car[] cars = GetComponentsInChildren<Car>();
        if (cars != null)
        {
            for (int i = 0; i < cars.Length; i++)
            {
                // Cars without a path are skipped; Resume fetches the children again, so cars
                // added during the pause are resumed too.
                if (cars[i].path)
                {
                    cars[i].path.PausePath();
                }
            }
        }
    }

    public void Resume()
    {
        Car[] cars = GetComponentsInChildren<Car>();
        if (cars != null)
        {
            for (int i = 0; i < cars.Length; i++)
            {
                if (cars[i].path)
                {
                    cars[i].path.ResumePath();
                }
            }
        }
    }
}
