/*
 * Data for one castle phase: its maximum and current HP and model.
 */
using UnityEngine;

public class CastlePhase : MonoBehaviour
{
    public double maxHP;
    public GameObject model;
    public double HP;
}
