/*
 * Component with no members of its own beyond its MonoSingleton base.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDRoot : MonoSingleton<HUDRoot> {}
