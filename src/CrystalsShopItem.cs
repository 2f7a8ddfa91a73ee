/*
 * Fills one crystal shop entry's UI from its inspector fields and the in-app manager. It hides the
 * discount, hot and amount widgets when they don't apply, and it shows the store price. It
 * refreshes once in Start and once more on the first frame after the manager reports it is
 * initialized, because the price may not be known before that.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrystalsShopItem : MonoBehaviour
{
    public string id;
    public Image m_icon;
    public Image m_iconAds;
    public Text m_name;
    public Text m_priceText;
    public int m_amount;
    public string m_discountStr;
    public Text m_amountLabel;
    public Image m_amountIcon;
    public Text m_discount;
    public Image m_hotIcon;
    public Button m_buyButton;

    /// <summary>
    /// Set by Update after the refresh that follows initialization, so that refresh runs only once.
    /// </summary>
    private bool isInit = false;

    // Start is called before the first frame update
    void Start()
    {
        isInit = false;
        UpdateItemState();
    }

    void UpdateItemState()
    {
        int m = GameController.inst.GetInAppManager().getMinimumAmount();

        if (m_discountStr.Length == 0)
        {
            m_discount.gameObject.SetActive(false);
        }
        // The hot badge stays only for amounts above the manager's minimum. For example, a minimum
        // of 100 and an amount of 100 hides it.
        if (m_amount <= m)
        {
            m_hotIcon.gameObject.SetActive(false);
        }

        m_discount.text = m_discountStr;

        if (m_amount == 0)
        {
            m_amountLabel.gameObject.SetActive(false);
            m_amountIcon.gameObject.SetActive(false);
        }
        else
        {
            m_amountLabel.text = "" + m_amount;
        }

        string price = GameController.inst.GetInAppManager().getLocalizedPrice(id);
        // An empty price means none is known yet, so the ellipsis shows until the refresh that
        // follows initialization.
        if (price == "")
        {
            price = "...";
        }
        m_priceText.text = price;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isInit && GameController.inst.GetInAppManager().isInitialized)
        {
            UpdateItemState();
            isInit = true;
        }
    }
}
