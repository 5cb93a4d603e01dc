using System;
using UnityEngine;

/// <summary>
/// One option of a shop line. Options of the same group are bought in list order; each adds value
/// to the Player field the group names ("hp" heals instead and never runs out).
/// </summary>
[Serializable]
public class PowerUpItem
{
    public string name;
    public string description;
    public int cost;
    public Sprite icon;
    public string group;
    public float value;

    public PowerUpItem()
    {
    }

    public PowerUpItem(string group, string name, int cost, float value)
    {
        this.group = group;
        this.name = name;
        this.description = name + "_DESC";
        this.cost = cost;
        this.value = value;
    }
}
