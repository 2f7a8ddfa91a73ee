/*
 * Shop row for one booster: init picks the description and icon from a BoosterData, and
 * UpdateItemState fills in the level, next-level price and current and next multipliers from
 * BoosterManager. The row refreshes whenever a boost is bought or the castle is hit, and colours
 * the price by whether the player's coins cover it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoosterItem : MonoBehaviour
{
    public Text m_desc;
    public Text m_level;
    public Text m_price;

    public Image m_icon;
    public Button m_buyButton;
    public BoostersType m_type;
    public Text m_mulCurr;
    public Text m_mulNext;
    public Transform tutorialPos;

    public void init(BoosterData data)
    {
        // The level-0 text is used only for an unbought booster and only when it is non-empty;
        // otherwise the general description is shown.
        if (data.m_currLevel == 0 && data.m_descLevel0 != "")
        {
            m_desc.text = data.m_descLevel0;
        }
        else
        {
            m_desc.text = data.m_desc;
        }

        Debug.Log(m_desc.text);

        m_type = data.m_type;

        // The icon is looked up by the enum's integer value; a null result leaves the template's
        // sprite in place.
        Sprite icon = GameController.inst.GetBoosterManager().getBoosterIcon(m_type);
        if(icon != null)
        {
            m_icon.sprite = icon;
        }

        UpdateItemState();
    }

    void OnEnable()
    {

    }

    private void Start()
    {
        // When BoostersShopWindow creates the row, init runs before Start, so m_type is already
        // set when these refreshes can fire.
        EventManager.StartListening(GameEvent.BOOST_INCREASE, UpdateItemState);
        EventManager.StartListening(GameEvent.CASTLE_IMPACT, UpdateItemState);
    }

    private void UpdateItemState()
    {
        m_price.text = GameController.inst.GetBoosterManager().getBoosterPriceNextLevel(m_type).ToShortenedString();
        // The shown level is one-based: a stored m_currLevel of 0 displays as Level 1.
        m_level.text = "Level " + (GameController.inst.GetBoosterManager().getBosterLevel(m_type) + 1);
        // The same colour's alpha also drives the buy button's CanvasGroup, so the button fades
        // when the chosen colour is translucent.
        Color titleColor = (ifAvailablIncreate(m_type)) ? UIController.inst.buyButtonColor : UIController.inst.alertColor;
        m_price.color = titleColor;
        m_buyButton.GetComponent<CanvasGroup>().alpha = titleColor.a;
        string sufix = "";
        if(m_type!= BoostersType.Laser)
        {
            sufix = " %";
        }
        // -1 makes getBoosterMultiplier use the current level.
        double multiplier = GameController.inst.GetBoosterManager().getBoosterMultiplier(m_type,-1);
        double multiplierNext = GameController.inst.GetBoosterManager().getBoosterMultiplierNextLevel(m_type);
        // Laser values are shortened numbers; other types are printed raw with a percent suffix,
        // e.g. a Rocket at level 2 without a table entry shows 1.5 %.
        if (m_type == BoostersType.Laser)
        {
            m_mulCurr.text = multiplier.ToShortenedString();
            m_mulNext.text = multiplierNext.ToShortenedString();
        }
        else
        {
            m_mulCurr.text = multiplier + sufix; 
            m_mulNext.text = multiplierNext + sufix; 
        }
    }

    public bool ifAvailablIncreate(BoostersType type)
    {
        double price = GameController.inst.GetBoosterManager().getBoosterPriceNextLevel(type);
        // Coins exactly equal to the price count as affordable.
        return price <= GameController.inst.Coins;
    }
}
