/*
 * Loads bought levels from the saved string in Init, applies them to the player in Start, and
 * writes them back after each purchase. A group's options are the catalogue items sharing its
 * group name, in catalogue order. Its level is how many of them are bought, and Bonus sums the
 * values of the first level options. The hp group is not levelled: buying it heals once, and its
 * limit depends on the player's current hit points.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The camp shop's upgrades. Bought levels per group are kept in GameStatus.powerUpData as
/// "group:level" joined by '|', and are applied to the Player's fields on top of its original
/// values.
/// </summary>
public class PowerUpManager : MonoSingleton<PowerUpManager>
{
    public const string HP = "hp";
    /// <summary>
    /// Catalogue order sets option order within a group: damage adds 1 at level 1 and 1 + 1 at
    /// level 2. Negative values lower the field, so energyRecoverRate at level 2 gets -0.4.
    /// </summary>
    public List<PowerUpItem> items = new List<PowerUpItem>
    {
        new PowerUpItem(HP, "POWERUP_HP", 30, 1),
        new PowerUpItem("maxHitPointLimit", "POWERUP_HEART_1", 60, 1),
        new PowerUpItem("maxHitPointLimit", "POWERUP_HEART_2", 120, 1),
        new PowerUpItem("damage", "POWERUP_DAMAGE_1", 50, 1),
        new PowerUpItem("damage", "POWERUP_DAMAGE_2", 100, 1),
        new PowerUpItem("maxEnergy", "POWERUP_ENERGY_1", 40, 20),
        new PowerUpItem("maxEnergy", "POWERUP_ENERGY_2", 80, 20),
        new PowerUpItem("energyRecoverRate", "POWERUP_RECOVER_1", 40, -0.2f),
        new PowerUpItem("energyRecoverRate", "POWERUP_RECOVER_2", 80, -0.2f),
    };
    /// <summary>
    /// Maps a group name to the number of options bought. Groups missing from it count as level 0.
    /// </summary>
    Dictionary<string, int> levels = new Dictionary<string, int>();

    public override void Init()
    {
        base.Init();
        // Null save data is treated as empty. Entries that do not split into exactly two parts on
        // ':' or whose level is not a number are skipped, and a repeated group keeps its last
        // value. For example, "damage:2|maxEnergy:1" gives damage 2 and maxEnergy 1.
        foreach (string entry in (Singleton<GameStatus>.GetInstance().powerUpData ?? string.Empty).Split('|'))
        {
            string[] pair = entry.Split(':');
            int level;
            if (pair.Length == 2 && int.TryParse(pair[1], out level))
            {
                levels[pair[0]] = level;
            }
        }
    }

    void Start()
    {
        Player player = MonoSingleton<Player>.GetInstance();
        if (player == null)
        {
            // With no player, the stored levels are not applied here.
            return;
        }
        Apply(player);
        // The saved heart slots stay as loaded; a purchase would open all of them.
        int slots = player.maxHitPoint;
        player.OnPropertyChange();
        player.maxHitPoint = slots;
    }

    /// <summary>
    /// Static, so it runs with or without an instance. It always empties the saved string, but
    /// clears levels only if an instance exists. It does not call GameStatus.Save.
    /// </summary>
    public static void Clear()
    {
        Singleton<GameStatus>.GetInstance().powerUpData = string.Empty;
        if (GetInstance())
        {
            GetInstance().levels.Clear();
        }
    }

    /// <summary>
    /// Writes each entry of levels as group:level joined by '|', in the dictionary's enumeration
    /// order, then saves GameStatus. For example, damage 1 and maxEnergy 2 give
    /// "damage:1|maxEnergy:2".
    /// </summary>
    public void Save()
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, int> pair in levels)
        {
            if (sb.Length > 0)
            {
                sb.Append('|');
            }
            sb.Append(pair.Key).Append(':').Append(pair.Value);
        }
        Singleton<GameStatus>.GetInstance().powerUpData = sb.ToString();
        Singleton<GameStatus>.GetInstance().Save();
    }

    List<PowerUpItem> Group(string group)
    {
        List<PowerUpItem> options = new List<PowerUpItem>();
        foreach (PowerUpItem item in items)
        {
            if (item.group == group)
            {
                options.Add(item);
            }
        }
        return options;
    }

    int Level(string group)
    {
        int level;
        return levels.TryGetValue(group, out level) ? level : 0;
    }

    float Bonus(string group)
    {
        List<PowerUpItem> options = Group(group);
        float sum = 0;
        // Sums the values of the first Level options, capped at the option count. For example,
        // maxEnergy at level 2 gives 20 + 20 = 40, and a saved level 5 still gives 40.
        for (int i = 0; i < Level(group) && i < options.Count; i++)
        {
            sum += options[i].value;
        }
        return sum;
    }

    /// <summary>
    /// Each field is rebuilt from its original value, so applying twice never stacks. The integer
    /// fields truncate the bonus with the cast. hp has no field here.
    /// </summary>
    void Apply(Player p)
    {
        p.damage = p.originalDamage + (int)Bonus("damage");
        p.maxHitPointLimit = p.originalMaxHitpointLimit + (int)Bonus("maxHitPointLimit");
        p.maxEnergy = p.originalMaxEnergy + (int)Bonus("maxEnergy");
        p.energyRecoverRate = p.originalEnergyRecoverRate + Bonus("energyRecoverRate");
    }

    /// <summary>
    /// One item a group, in catalogue order: the next option to buy, or the last one once the group
    /// is full.
    /// </summary>
    public List<PowerUpItem> GetCurrentShopingItems()
    {
        List<PowerUpItem> result = new List<PowerUpItem>();
        List<string> seen = new List<string>();
        foreach (PowerUpItem item in items)
        {
            if (seen.Contains(item.group))
            {
                continue;
            }
            seen.Add(item.group);
            List<PowerUpItem> options = Group(item.group);
            // The level is clamped to the last option: maxEnergy shows option 0 at level 0, option
            // 1 at level 1, and still option 1 at level 2. hp has one option, so that option is
            // always shown.
            result.Add(options[Mathf.Min(Level(item.group), options.Count - 1)]);
        }
        return result;
    }

    /// <summary>
    /// optionLv is the highest option index of the item's group (0 for a single-option group).
    /// </summary>
    public void GetItemOptionLvInGroup(PowerUpItem item, ref int optionLv)
    {
        // For example, damage with two options gives 1, and hp gives 0.
        optionLv = Group(item.group).Count - 1;
    }

    /// <summary>
    /// Index of the last option bought in the item's group, -1 when none.
    /// </summary>
    public int GetItemLevel(PowerUpItem item)
    {
        // A group at level 2 gives 1. PowerUp never raises hp's level, so hp gives -1 unless the
        // saved data holds it.
        return Level(item.group) - 1;
    }

    public bool IsGainedItemMax(PowerUpItem item)
    {
        // hp counts as full only when a player exists and realHitPoint is at least maxHitPoint.
        // Other groups are full once the level reaches the option count.
        if (item.group == HP)
        {
            Player player = MonoSingleton<Player>.GetInstance();
            return player != null && player.realHitPoint >= player.maxHitPoint;
        }
        return Level(item.group) >= Group(item.group).Count;
    }

    PowerUpItem Gained(PowerUpItem item)
    {
        List<PowerUpItem> options = Group(item.group);
        // Returns the last bought option, or option 0 when none is bought: damage gives option 0
        // at levels 0 and 1, and option 1 at level 2. The name, description and icon below all
        // come from it.
        return options[Mathf.Clamp(Level(item.group) - 1, 0, options.Count - 1)];
    }

    public string GetItemOptionName(PowerUpItem item)
    {
        return Gained(item).name;
    }

    public string GetItemOptionDesc(PowerUpItem item)
    {
        return Gained(item).description;
    }

    public Sprite GetItemOptionIcon(PowerUpItem item)
    {
        return Gained(item).icon;
    }

    public void PowerUp(PowerUpItem item)
    {
        // The purchase is refused, with nothing changed, when the score is below the cost or the
        // group is already full.
        if (Singleton<ScoreManager>.GetInstance().score < item.cost || IsGainedItemMax(item))
        {
            return;
        }
        Player player = MonoSingleton<Player>.GetInstance();
        if (item.group == HP)
        {
            // hp calls Recover with the item's value cast to int, which is 1 for the catalogue's
            // hp entry, and records no level.
            player.Recover((int)item.value, player.gameObject);
        }
        else
        {
            // Raises the level by one first, so Apply rebuilds the player's fields with the new
            // option included.
            levels[item.group] = Level(item.group) + 1;
            Apply(player);
            player.OnPropertyChange();
        }
        // ConsumeScore reads the score before it is lowered.
        MonoSingleton<ProcedureManager>.GetInstance().ConsumeScore(item.cost);
        Singleton<ScoreManager>.GetInstance().score -= item.cost;
        // The player and the levels are both saved after the score has dropped.
        player.Save();
        Save();
        // Checked after the level rise, so MaxPanel appears on the purchase that buys a group's
        // last option, such as damage going from level 1 to 2.
        if (item.group != HP && IsGainedItemMax(item) && Panel<MaxPanel>.GetInstance())
        {
            Panel<MaxPanel>.GetInstance().Display(GetItemOptionIcon(item), GetItemOptionName(item));
        }
        Singleton<GameEventSystem>.GetInstance().DispatchEvent(SystemEventType.PowerUpChange);
    }

    public bool CanAffordAny()
    {
        foreach (PowerUpItem item in GetCurrentShopingItems())
        {
            // hp is left out here; CanAffordHP checks it separately against the first hp option's
            // cost.
            if (item.group != HP && !IsGainedItemMax(item) && Singleton<ScoreManager>.GetInstance().score >= item.cost)
            {
                return true;
            }
        }
        return false;
    }

    public bool CanAffordHP()
    {
        List<PowerUpItem> hp = Group(HP);
        return hp.Count > 0 && Singleton<ScoreManager>.GetInstance().score >= hp[0].cost;
    }
}
