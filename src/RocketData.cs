using System;
using UnityEngine;

/// <summary>
/// One row of the rocket table; level is the row's index. The coin price rises with priceLevel,
/// which each purchase raises.
/// </summary>
[Serializable]
public class RocketData
{
    public int level;
    public string name;
    public string desc;
    public double damage;
    public GameObject model;
    public int priceLevel;
    public double basePrice;
    public double priceMultiplier;
    public int CrystalPrice;

    /// <summary>
    /// basePrice times priceMultiplier per purchase, e.g. 100 at 1.1 after two purchases is 121.
    /// </summary>
    public double Price
    {
        get { return basePrice * Math.Pow(priceMultiplier, priceLevel); }
    }
}
