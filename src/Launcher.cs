using System.Collections;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Holds the rocket loaded from a cell and, once activated, fires it from its pool at the castle
/// every timeBetweenLaunches / launchTimeBoost seconds.
/// </summary>
public class Launcher : MonoBehaviour
{
    public RocketData rocketData;
    public RocketPool pool;
    public float flightTime = 1f;

    public void PlaceRocket(RocketData data)
    {
        rocketData = data;
        pool.Clear();
        pool.rocketType = data;
        EventManager.TriggerEvent(GameEvent.ROCKET_PLACED_TO_LAUNCHER);
    }

    public void Activate(float delay)
    {
        StopAllCoroutines();
        StartCoroutine(Fire(delay));
    }

    IEnumerator Fire(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (!IsEmpty())
        {
            Launch();
            yield return new WaitForSeconds(GameController.timeBetweenLaunches / GameController.inst.launchTimeBoost);
        }
    }

    /// <summary>
    /// Each shot deals damage x damageMultiplier plus the rocket booster's percentage, so the
    /// launchers together deal GameController.DPS.
    /// </summary>
    void Launch()
    {
        CastleManager castleManager = GameController.inst.GetCastleManager();
        Castle castle = castleManager.castle;
        // No shots while no castle stands, once it is beaten or while the next one turns in.
        if (castle == null || castle.destroyed || castleManager.changing)
            return;

        Transform targets = castle.rocketTargets.transform;
        Transform target = targets.GetChild(Random.Range(0, targets.childCount));
        GameObject rocket = pool.GetRocket();
        GameObject body = rocket.GetComponent<Rocket>().body;
        rocket.transform.position = transform.position;
        body.SetActive(true);

        double damage = rocketData.damage * GameController.inst.damageMultiplier * (1 + GameController.inst.RocketDamageBoost / 100);
        rocket.transform.DOMove(target.position, flightTime).SetEase(Ease.InQuad).onComplete = delegate
        {
            body.SetActive(false);
            castle.Hit(damage);
            UIController.inst.showDamagePopUps(damage, target.position);
        };
    }

    public void ReturnTo(Cell cell)
    {
        StopAllCoroutines();
        rocketData = null;
        EventManager.TriggerEvent(GameEvent.ROCKET_RETURNED_FROM_LAUNCHER);
    }

    /// <summary>
    /// An unloaded launcher holds no rocket or the inspector's empty one with zero damage.
    /// </summary>
    public bool IsEmpty()
    {
        return rocketData == null || rocketData.damage == 0;
    }
}
