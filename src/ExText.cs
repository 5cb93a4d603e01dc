using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Text with &lt;a href=id&gt;…&lt;/a&gt; links. Glyphs are not laid out here, so a click on the
/// text opens its first link.
/// </summary>
public class ExText : Text, IPointerClickHandler
{
    static readonly Regex href = new Regex("<a href=['\"]?([^'\">\\s]+)['\"]?\\s*>");
    public UnityEvent<string> onHrefClick = new UnityEvent<string>();

    public void OnPointerClick(PointerEventData eventData)
    {
        Match m = href.Match(text ?? string.Empty);
        if (m.Success)
        {
            onHrefClick.Invoke(m.Groups[1].Value);
        }
    }
}
