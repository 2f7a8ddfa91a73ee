/*
 * Holds a scene reference to the damage pop-up controller for other components.
 */
using UnityEngine;


public class Layout : MonoBehaviour
{
    public DamagePopUpsController damagePopUps;
}
