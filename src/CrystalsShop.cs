/*
 * Crystal shop dialog that rebuilds its list each time it is enabled: it destroys old rows, adds
 * one row per in-app product, then a final restore-purchases row, and resizes the content. Product
 * order comes from m_inAppSort when it is set, otherwise from the manager's list in reverse.
 * Non-consumable products are skipped while non-rewarded ads are disabled. Buying shows a wait
 * indicator and passes the product ID and GameController.onPurchase to the in-app manager, and
 * Update scrolls to the top once after each enable.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class CrystalsShop : BaseDialog
{
    public GameObject itemTemplate;
    public GameObject container;

    public float topMargin;
    public float bottomMargin;

    public string[] m_inAppSort;

    public ScrollRect scrollRect;

    public Sprite RestoreButtonSprite;

        /// <summary>
        /// Rows added by the current fill, including the restore row; totalHeight reads it.
        /// </summary>
        private int totalItems;

    public override DialogManager.DIALOG_ID getID()
    {
        return DialogManager.DIALOG_ID.CrystalsShopDlg;
    }

    private void OnEnable()
    {
        // Old rows are destroyed before refilling, so reopening the shop does not pile up rows.
        needToScrol = true;
        foreach (Transform child in container.transform)
        {
            Destroy(child.gameObject);
        }
        fill();
    }

    private void fill()
    {
        totalItems = 0;
        // Overwrites the 450 default with the grid's cell height plus vertical spacing.
        itemHeight = container.GetComponent<GridLayoutGroup>().cellSize.y + container.GetComponent<GridLayoutGroup>().spacing.y;
        if (m_inAppSort != null && m_inAppSort.Length > 0)
        {
            // IDs are resolved in array order, which sets the display order.
            foreach (string id in m_inAppSort)
            {
                InAppData data = GameController.inst.GetInAppManager().getInAppData(id);
                // Consumables always show; non-consumables only while non-rewarded ads are still
                // enabled.
                if (data.m_productType != ProductType.NonConsumable || !AdManager.inst.DisableNonRewardedAd)
                {
                    addItem(data);
                }
            }
        }
        else
        {
            List<InAppData> l = GameController.inst.GetInAppManager().inAppsData;
            // Without a sort list, products are shown from last to first.
            for (int i = l.Count - 1; i >= 0; i--)
                {
                    InAppData data = l[i];
                if (data.m_productType != ProductType.NonConsumable || !AdManager.inst.DisableNonRewardedAd)
                {
                    addItem(data);
                }
                
            }            
        }
        // The restore row is added last.
        addRestoreItem();
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(0, totalHeight());
    }
    
    private void addRestoreItem()
    {

        GameObject go = Instantiate(itemTemplate,Vector3.zero,Quaternion.identity, container.transform);
        
        
        go.SetActive(true);
        
        CrystalsShopItem item = go.GetComponent<CrystalsShopItem>();
        // Reuses the product template with a fixed label, the restore sprite in the ads icon slot
        // and the regular icon hidden.
        item.m_name.text = "Restore purchases";
        item.m_iconAds.sprite = RestoreButtonSprite;
        item.m_icon.gameObject.SetActive(false);
        // The ID "restore" takes the place of a product ID for this row.
        item.id = "restore";
        go.transform.localPosition = Vector3.zero;
        item.m_buyButton.onClick.AddListener(() => { restorePurchase(); });

        totalItems++;
    }

    private void addItem(InAppData inapp)
    {
        GameObject go = Instantiate(itemTemplate,Vector3.zero,Quaternion.identity, container.transform);
            
        go.SetActive(true);

        CrystalsShopItem item = go.GetComponent<CrystalsShopItem>();
        // A row without a CrystalsShopItem stays in the container but is not counted in
        // totalItems.
        if (item == null)
        {
            return;
        }
        item.m_amount = inapp.amount;
        item.m_discountStr = inapp.m_discount;
        item.m_name.text = inapp.name;
        // Non-consumables use the ads icon slot and other products the regular icon; the unused
        // slot is hidden.
        if(inapp.m_productType == ProductType.NonConsumable)
        {
            item.m_iconAds.sprite = inapp.icon;
            item.m_icon.gameObject.SetActive(false);
        }
        else
        {
            item.m_icon.sprite = inapp.icon;
            item.m_iconAds.gameObject.SetActive(false);
        }
        
        go.transform.localPosition = Vector3.zero;

        item.id = inapp.id;
        // Captures this product's ID for this row's button.
        item.m_buyButton.onClick.AddListener(() => { beginPurchase(inapp.id); });

        totalItems++;
    }

    private void restorePurchase()
    {
        GameController.inst.GetInAppManager().RestorePurchases(GameController.inst.onPurchase);
    }

    private void beginPurchase(string productID)
    {
        // Purchases are ignored until the in-app manager is initialised, and then no wait
        // indicator is shown.
        if (GameController.inst.GetInAppManager().isInitialized)
        {
            GameController.inst.DialogManager.ShowWait(true);
            GameController.inst.GetInAppManager().beginPurchase(productID, GameController.inst.onPurchase);
        }
    }

    /// <summary>
    /// Set on each enable so that Update scrolls once.
    /// </summary>
    private bool needToScrol = true;
    private float itemHeight = 450;
    private float totalHeight()
    {
        float constraintCount = container.GetComponent<GridLayoutGroup>().constraintCount;
        // Divides by the column count, e.g. 7 items, height 470, 2 columns and bottomMargin 30
        // give 7 x 470 / 2 + 30 = 1675; topMargin is not included.
        return (totalItems * itemHeight / constraintCount) + bottomMargin;
    }

    private void Update()
    {
        if (needToScrol && scrollRect != null)
        {
            // Index 0 targets the first row.
            int index = 0;
            float totalH = totalHeight();


            float scrollPos = itemHeight * index + topMargin;
            // Normalized y is 1 at the top, so topMargin 0 gives 1, and topMargin 100 with a total
            // of 1675 gives about 0.94.
            float normalizedTmpPos = 1 - (scrollPos / totalH);

            scrollRect.normalizedPosition = new Vector2(1, normalizedTmpPos);
        }
        // Cleared even when scrollRect is null, so scrolling is tried only in the first Update
        // after enabling.
        needToScrol = false;
    }

    public void Close()
    {
        dismis();
    }
}
