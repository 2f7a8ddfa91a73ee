/*
 * Pools damage popups: Show takes an inactive popup, sets its world position and text, and
 * activates it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamagePopUpsController : MonoBehaviour
{
    public List<DamagePopUp> popUpPool;

    public void Show (double damageValue, Vector3 pos)
    {
        DamagePopUp popUp = GetFreePopUp();
        popUp.pos = pos;
        // The text is "-" followed by the shortened damage value.
        popUp.label.text = "-" + damageValue.ToShortenedString();
        popUp.gameObject.SetActive(true);
    }

    public DamagePopUp GetFreePopUp()
    {
        for (int i = 0; i < popUpPool.Count; i++)
            if (!popUpPool[i].gameObject.activeInHierarchy)
                return popUpPool[i];

        // When every popup is active, the first entry is cloned, so the pool needs at least one
        // popup; the clone is added inactive so that Show's activation runs its OnEnable
        // positioning.
        DamagePopUp newPopUp = Instantiate(popUpPool[0], transform);
        newPopUp.gameObject.SetActive(false);
        popUpPool.Add(newPopUp);

        return newPopUp;
    }
}
