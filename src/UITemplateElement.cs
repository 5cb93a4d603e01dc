/*
 * Marks an object as a template element for GetPath, with one onlyPosition flag.
 */
using UnityEngine;

public class UITemplateElement : MonoBehaviour
{
    public bool onlyPosition;
}
