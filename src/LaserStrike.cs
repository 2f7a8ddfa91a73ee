using UnityEngine;

/// <summary>
/// The laser: a shot from the laser button or a tap on the building hits the castle for
/// BASE_LASER_DAMAGE times the laser booster.
/// </summary>
public class LaserStrike : MonoBehaviour
{
    public void Shoot()
    {
        Castle castle = GameController.inst.GetCastle();
        if (castle == null)
            return;

        double damage = GameController.inst.BASE_LASER_DAMAGE * GameController.inst.LaserDamageBoost;
        castle.Hit(damage);
        UIController.inst.showDamagePopUps(damage, castle.cameraTarget.position);
        EventManager.TriggerEvent(GameEvent.LASER_SHOT);
    }

    /// <summary>
    /// Called every play frame; a press on the building shoots.
    /// </summary>
    public void CheckBuildingTap()
    {
        Castle castle = GameController.inst.GetCastle();
        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && castle != null
            && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)
            && hit.transform.IsChildOf(castle.transform))
        {
            Shoot();
        }
    }
}
