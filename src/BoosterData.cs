/*
 * Serializable settings for one booster: its type, two descriptions, current level, a minimum
 * multiplier and a table of per-level multiplier and price entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoosterData
{
    public BoostersType m_type;
    public string m_descLevel0;
    public string m_desc;
    [HideInInspector]
    public int m_currLevel;
    public double m_minMultiplier;
    /// <summary>
    /// BoosterManager matches entries on m_level, not list position, and a level with no entry
    /// falls back to its formulas.
    /// </summary>
    public List<DataForLevel> m_levelData;

    [Serializable]
    public class DataForLevel
    {
        public int m_level;
        public double m_multiplier;
        public int m_price;
    }
}
