/*
 * Holds the booster list and icons and answers booster queries by linear search on m_type, so the
 * getters use the first entry of a type. Multipliers and prices come from a level's table entry
 * when one exists and otherwise from formulas per type. increaseBoostLevel changes the stored
 * level and raises events that shop rows and other listeners use to refresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterManager : MonoBehaviour
{
    public List<BoosterData> m_boostersData;
    public List<Sprite> m_boostersIcon;
    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Returns 0 for a type not in the list, the same as an unbought booster.
    /// </summary>
    public int getBosterLevel(BoostersType type)
    {
        foreach (BoosterData bd in m_boostersData)
        {
            if(bd.m_type == type)
            {
                return bd.m_currLevel;
            }
        }
        return 0;
    }

    public int getBosterMaxLevel(BoostersType type)
    {
        foreach (BoosterData bd in m_boostersData)
        {
            if ( bd.m_type == type)
            {
                // Counts table entries minus one, e.g. four entries give 3, regardless of the
                // m_level values stored in them.
                return bd.m_levelData.Count-1;
            }
        }
        return 0;
    }

    public double getBoosterPriceNextLevel(BoostersType type)
    {
        int curLevel = getBosterLevel(type);
        foreach (BoosterData bd in m_boostersData)
        {
            if (bd.m_type == type)
            {
                // The next level's price comes from the table entry for curLevel + 1 if present,
                // else from calcPrice.
                BoosterData.DataForLevel ret = getMutiplierDataForLevel(bd, curLevel + 1);
                if (ret != null)
                {
                    return ret.m_price;
                }
                return calcPrice(bd.m_type, curLevel + 1);
            }
        }

        // An unknown type costs 0, which any non-negative coin balance covers.
        return 0;
    }

    public double getBoosterMultiplier(BoostersType type, int level = -1)
    {
        // -1 is the sentinel meaning the current level.
        if(level == -1)
        {
            level = getBosterLevel(type);
        }

        foreach (BoosterData bd in m_boostersData)
        {
            if (bd.m_type == type)
            {
                BoosterData.DataForLevel ret = getMutiplierDataForLevel(bd, level );
                if (ret != null)
                {
                    return ret.m_multiplier;
                }
                return calcMultiplier(bd.m_type, level);
            }
        }

        // -1 marks a type not in the list.
        return -1;
    }

    private BoosterData.DataForLevel getMutiplierDataForLevel(BoosterData bd, int level)
    {
        foreach (BoosterData.DataForLevel data in bd.m_levelData)
        {
            if (data.m_level == level)
            {
                return data;
            }
        }
        return null;
    }

    public double getBoosterMultiplierNextLevel(BoostersType type)
    {
        int curLevel = getBosterLevel(type);
        return getBoosterMultiplier(type, curLevel + 1);
    }

    public void increaseBoostLevel(BoostersType type)
    {
        foreach (BoosterData bd in m_boostersData)
        {
            if (bd.m_type == type)
            {
                // The loop does not stop at the first match, so every entry of this type is raised
                // and fires the events.
                bd.m_currLevel++;
                EventManager.TriggerEvent(GameEvent.BOOST_INCREASE);
                // Rocket upgrades also fire a rocket-specific event after the general one.
                if(type == BoostersType.Rocket)
                {
                    EventManager.TriggerEvent(GameEvent.ROCKET_DAMAGE_BOOST_INCREASE);
                }
            }
        }
    }

    public Sprite getBoosterIcon(BoostersType type)
    {
        int ind = (int)type;
        // Types whose integer value is past the end of the icon list get null.
        if(ind < m_boostersIcon.Count)
        {
            return m_boostersIcon[ind];
        }
        return null;
    }

    private double calcMultiplier(BoostersType type, int level)
    {
        switch (type)
        {
            case BoostersType.Laser:
                // Laser: 150 times 2.1 to the power of level minus 2, so level 2 gives 150 and
                // level 3 about 315.
                return 150 * Mathf.Pow(2.1f, level - 2);
            case BoostersType.Rocket:
                // Rocket: 1 at level 1 plus 0.5 per further level, e.g. level 3 gives 2.
                return 1+0.5* (level-1);
            case BoostersType.Earning:
                // Earning equals the level number.
                return 1 * level;
        }
        return -1;
    }

    private double calcPrice(BoostersType type, int level)
    {
        switch (type)
        {
            case BoostersType.Laser:
                // Laser price is 15000 times 3.1 to the power of level minus 2: level 2 costs
                // 15000, level 3 about 46500.
                return 15000 * Mathf.Pow(3.1f, level-2);
            case BoostersType.Rocket:
                // Rocket and Earning share 10000 times 3.1 to the power of level minus 1: level 1
                // costs 10000, level 2 about 31000.
                return 10000 * Mathf.Pow(3.1f, level-1);
            case BoostersType.Earning:
                return 10000f * Mathf.Pow(3.1f, level - 1);

        }
        // -1 for any other type.
        return -1;
    }
}
