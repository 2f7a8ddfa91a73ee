/*
 * Booster shop dialog: on Start it creates one row per BoosterData from a template, sizes the
 * scroll content to fit them and signals that the laser tutorial step may show. onPurchase checks
 * the tutorial step and coins, then deducts coins, raises the level and saves. The tutorial reads
 * the laser row's anchor through the getters, and closing during an unfinished tutorial after a
 * laser purchase moves the tutorial to the laser strike step instead of closing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoostersShopWindow : BaseDialog
{
    public GameObject itemTemplate;
    public GameObject container;
    public float topMargin;
    public float bottomMargin;

    /// <summary>
    /// Created rows, kept so getLaserTutorialPos can find the laser row.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();

    public GameObject tutorialPos;

    public override DialogManager.DIALOG_ID getID()
    {
        return DialogManager.DIALOG_ID.BoosterShop;
    }

    private void OnDisable()
    {
    }

    private void Awake()
    {
        Debug.Log("********************* boost");
    }

    void Start()
    {
        Debug.Log("********************* boost2");
        List<BoosterData> l = GameController.inst.GetBoosterManager().m_boostersData;
        foreach (BoosterData bd in l)
        {
            GameObject go = Instantiate(itemTemplate, Vector3.zero, Quaternion.identity, container.transform);
            items.Add(go);
            go.SetActive(true);
            go.transform.localPosition = Vector3.zero;
            BoosterItem itemData = go.GetComponent<BoosterItem>();
            if (itemData != null)
            {
                itemData.init(bd);
                // The lambda captures this iteration's itemData, so each button buys its own
                // booster.
                itemData.m_buyButton.onClick.AddListener(() => { onPurchase(itemData); });
            }
        }

        // The content height uses one row per booster, e.g. cell 200 plus spacing 20 with 4
        // boosters and margins 50 and 50 gives 4 x 220 + 100 = 980.
        float itemHeigth = container.GetComponent<GridLayoutGroup>().cellSize.y + container.GetComponent<GridLayoutGroup>().spacing.y;
        float totalH = l.Count * itemHeigth + topMargin + bottomMargin;
        // An x of 0 in sizeDelta makes the width match the span between the anchors.
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(0, totalH);

        EventManager.TriggerEvent(GameEvent.TUTORIAL_STEP05_CAN_SHOW);

    }

    public void onPurchase(BoosterItem item)
    {
        BoostersType boostType = item.m_type;
        Debug.Log("OnPurchase booster: " + boostType);
        // During the BUY_LASER step only the laser can be bought; other buy buttons do nothing.
        if (Tutorial.Instance.getStep() == Tutorial.TutorialSteps.BUY_LASER)
        {
            if(boostType != BoostersType.Laser)
            {
                return;
            }
        }

        // The price is read before the level rises, so the deduction matches the level being
        // bought.
        double price = GameController.inst.GetBoosterManager().getBoosterPriceNextLevel(boostType);
        if (item.ifAvailablIncreate(boostType))
        {
            GameController.inst.Coins -= price;
            GameController.inst.GetBoosterManager().increaseBoostLevel(boostType);
            GameController.inst.Save();
            // This event is raised after every booster purchase, not only laser ones.
            EventManager.TriggerEvent(GameEvent.LASER_DAMAGE_BOOST_INCREASE);
        }
    }

    public Transform getLaserTutorialPos()
    {
        foreach (GameObject item in items)
        {
            BoosterItem comp = item.gameObject.GetComponent<BoosterItem>();
            if (comp != null)
            {
                if(comp.m_type == BoostersType.Laser)
                    return comp.tutorialPos;
            }
        }
        // Null when no laser row exists, including before Start has built the rows.
        return null;
    }

    public Transform getLaserTutorialParent()
    {
        return container.transform.parent;
    }
    public void onCloseClick()
    {
        // While the tutorial runs and the laser is owned, closing moves the tutorial to
        // LASER_STRIKE and returns without dismissing; otherwise an interstitial ad is requested
        // and the dialog dismissed.
        if (!Tutorial.Instance.isEnd() && GameController.inst.GetBoosterManager().getBosterLevel(BoostersType.Laser) > 0)
        {
            Tutorial.Instance.setStep(Tutorial.TutorialSteps.LASER_STRIKE);
            return;
        }
        AdManager.inst.ShowInterstitial();
        dismis();
    }
}
