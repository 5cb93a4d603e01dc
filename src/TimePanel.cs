/*
 * Shows a countdown as minutes:seconds from duration length minus elapsed time, while duration is
 * set. The label is rebuilt only when the whole second changes, reusing one StringBuilder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
public class TimePanel : MonoBehaviour
{
    public Text label;
    private Counter duration;
    private int seconds;
    private StringBuilder builder = new StringBuilder();
    void Start()
    {

    }

    void Update()
    {
        if(duration != null)
        {
            duration.Tick(Time.deltaTime);
            int time = (int)(duration.length - duration.duration);
            
            if(time != seconds)
            {
                seconds = time;
                int min = seconds / 60;
                // 75 seconds gives min 1 and sec 15, so "1:15". 65 gives "1:05" through the
                // padding below.
                int sec = seconds % 60;
                builder.Length = 0;
                builder.Append(min);
                builder.Append(":");
                if(sec < 10)
                {
                    builder.Append("0");
                }
                builder.Append(sec);
                label.text = builder.ToString();
            }
        }
    }
}
