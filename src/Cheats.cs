/*
 * Routes UI buttons to GameController's money cheat and reset; Awake destroys both button objects,
 * so they cannot be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cheats : MonoBehaviour
{

    public GameObject moneyButton;
    public GameObject resetButton;
    public void Awake()
    {
        Destroy(moneyButton);
        Destroy(resetButton);   
    }

    public void GiveMoney()
    {
        GameController.inst.GiveMoneyCheat();
    }

    public void Reset()
    {
        GameController.inst.Reset();
    }
}
