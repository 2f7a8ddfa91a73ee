/*
 * Every frame, shows the icon and label while GameController's damage boost flag is set and hides
 * both otherwise, so they follow that flag without events.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterCheker : MonoBehaviour
{
    public Image icon;
    public Text label;

    private void Update()
    {
        if (GameController.inst.DamageBoostEnabled == true)
        {
            icon.gameObject.SetActive(true);
            label.gameObject.SetActive(true);
        }
        else
        {
            icon.gameObject.SetActive(false);
            label.gameObject.SetActive(false);
        }
    }
}
