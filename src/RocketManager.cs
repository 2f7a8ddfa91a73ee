/*
 * Buys and places rockets: NewRocket, NewRocketForCrystal and NewRocketFree differ in payment
 * (coins, crystals or none), and each places through PlaceNewRocket. That method fills the lowest
 * empty unlocked cell, raises the rocket's price level, plays a drop tween and plays a merge sound
 * whose pitch argument climbs with quick successive placements. Each of these three methods saves
 * afterwards whether or not a rocket was placed.
 */
using UnityEngine;

using DG.Tweening;

public class RocketManager : MonoBehaviour
{
	public RocketData[] rocketData;
    /// <summary>
    /// Real time of the last placement; together with mergeStreak it raises the sound pitch for
    /// placements less than 2.5 s apart.
    /// </summary>
    private float lastMergeTime;
    private float mergeStreak;

    private GameObject placeholder;

    private void Awake()
    {
    }

	/// <summary>
	/// Scans the unlocked cells in array order, so the lowest-index empty cell is always filled
	/// first; returns null when all unlocked cells are full.
	/// </summary>
	public Cell FindEmptyCell()
	{
		for (int i = 0; i < GameController.inst.cellsUnlocked; i++)
			if(GameController.inst.cells[i].cell.Empty)
				return GameController.inst.cells[i].cell;
				
		return null;
	}

	public void NewRocket(int index)
	{
		Debug.Log("new rocket: " + index + ", DPS: " + GameController.inst.DPS);
		// The price is read before PlaceNewRocket raises this rocket's price level.
		double price = GetRocketPrice(index);
		
		if (GameController.inst.Coins >= price)
		{
			// Coins are taken only when a cell was free, so a full board keeps the money.
			if (PlaceNewRocket(index))
			{
				GameController.inst.Coins -= price;
				EventManager.TriggerEvent(GameEvent.BUY_ROCKET);
			}
		}
		else
		{
			EventManager.TriggerEvent(GameEvent.NOT_ENOUGH_MONEY);
			AudioManager.inst.Play("Click", 2f);
		}

        GameController.inst.Save();
	}

    public void NewRocketForCrystal(int index)
    {
        Debug.Log("new rocket: " + index + ", DPS: " + GameController.inst.DPS);
        int price = GetRocketPriceInCrystals(index);

        if (GameController.inst.Crystals >= price)
        {
            if (PlaceNewRocket(index))
            {
                GameController.inst.Crystals -= price;
                EventManager.TriggerEvent(GameEvent.BUY_ROCKET);
            }
        }
        else
        {
            // With too few crystals, closeDialog(null) is called and the crystal shop opens
            // instead.
            GameController.inst.DialogManager.closeDialog(null);
            GameController.inst.GoToCrystalsShop();
        }

        GameController.inst.Save();
    }

    public void NewRocketFree(int index)
    {
        Debug.Log("new rocket: " + index + ", DPS: " + GameController.inst.DPS);
        
            if (PlaceNewRocket(index))
            {
                EventManager.TriggerEvent(GameEvent.BUY_ROCKET);
            }


        GameController.inst.Save();

    }

	public bool PlaceNewRocket(int index, bool priceLevelUp = true)
	{
        Cell emptyCell = FindEmptyCell();
        if (emptyCell != null)
        {
            emptyCell.PlaceRocket(index);
            
			// priceLevelUp lets callers place without raising the price; NewRocket,
			// NewRocketForCrystal and NewRocketFree use the default true.
			if(priceLevelUp)
				rocketData[index].priceLevel++;

            // The cell is lifted by 0.75 and then tweened back down over 0.5 s with a bounce.
            emptyCell.transform.position += Vector3.up*0.75f;

            emptyCell.transform.DOMoveY(emptyCell.transform.position.y - 0.75f, 0.5f).SetEase(Ease.OutBounce);

            // Placements under 2.5 s apart raise the streak by one, and a longer gap resets it to
            // 0.
            if (Time.realtimeSinceStartup - lastMergeTime < 2.5f)
                mergeStreak += 1;
            else
                mergeStreak = 0;

            lastMergeTime = Time.realtimeSinceStartup;

            // The pitch argument is 1 + 0.1 x streak, capped at 2, which is reached at a streak of
            // 10.
            AudioManager.inst.Play("Merge", Mathf.Min(1f + mergeStreak * 0.1f, 2f));
        }
        else
        {
            EventManager.TriggerEvent(GameEvent.NO_MORE_SLOTS);
            AudioManager.inst.Play("Click", 2f);
            return false;
        }
        
		return true;
	}

    public double GetRocketPrice(int index)
	{
		// Indices past the array or null entries are priced at 0.
		if (index < rocketData.Length && rocketData [index] != null)
        {
			return rocketData[index].Price;			
		}

		return 0;
	}

	public int GetRocketPriceInCrystals(int index)
	{
		int price = 0;
		if (index < rocketData.Length && rocketData [index] != null)
		{
			price = rocketData[index].CrystalPrice;			
		}

		return price;
	}

    public void NewDefaultRocket()
    {
        NewRocket(GameController.inst.GetDefaultRocketIndex());
    }

    public RocketData GetTopRocketData()
    {
        // Rocket data is indexed directly by the player's level.
        return rocketData[GameController.inst.Level];
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
