/*
 * Holds a template object and a list of copy names. Refresh does nothing. GetPath builds an
 * element's slash-separated path below a root.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITemplate : MonoBehaviour
{
    public GameObject template;
    public List<string> copys = new List<string>();
    public void Refresh()
    {

    }

    string GetPath(UITemplateElement ele, Transform root)
    {
        string path= "";
        path = ele.name;
        
        // The root itself is left out of the path. For root/A/B/ele the result is "A/B/ele".
        for (Transform cur = ele.transform; cur.transform.parent != root; cur = cur.parent)
        {
            path = cur.parent.name + "/" + path;
        }
        return path;

    }
}
