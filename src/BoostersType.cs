/// <summary>
/// Booster kinds; BoosterManager indexes its icon list by the value, so the order is fixed.
/// </summary>
public enum BoostersType
{
    Laser = 0,
    Rocket,
    Earning
}
