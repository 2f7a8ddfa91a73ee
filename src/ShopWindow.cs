/*
 * Shop dialog that builds one ShopItem card per non-null rocket data entry in Start, stacked 480
 * units apart below topMargin, and wires each buy button to GameController.NewRocket. Each time it
 * is enabled, it scrolls once so that the card five levels below the player is at the top of the
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

#pragma warning disable CS0649
#pragma warning disable CS0168

public class ShopWindow : BaseDialog {
    public GameObject itemTemplate;
    public GameObject container;
    public ScrollRect scrollRect;

    public float topMargin;
    public float bottomMargin;

    /// <summary>
    /// Set on every enable and cleared after the first Update, so the scroll happens once per
    /// opening.
    /// </summary>
    private bool needToScrol = true;

    public override DialogManager.DIALOG_ID getID() {
        return DialogManager.DIALOG_ID.Shop;
    }

    void OnEnable() {
        needToScrol = true;
    }

    void Start () {
        RocketData[] data = GameController.inst.GetRocketManager().rocketData;
        // Card i is placed at -(topMargin + 480 * i) even after skipped entries, so null entries
        // leave empty slots.
        for(int i=0; i<data.Length; i++) {
            if(data[i] == null) continue;
            GameObject card = GameObject.Instantiate(itemTemplate, Vector3.zero, Quaternion.identity, container.transform);
            card.transform.localPosition = new Vector3(0f, -(topMargin + i * 480), 0);
            card.transform.localRotation = Quaternion.Euler(Vector3.zero);
            card.SetActive(true);
            ShopItem itemData = card.GetComponent<ShopItem>();
            // A card without a ShopItem keeps its position but gets no content.
            if(itemData == null) continue;
            GameObject model = GameObject.Instantiate(data[i].model.GetComponent<Rocket>().body, itemData.modelContainer);
            // Only the first MeshRenderer found is moved to the UI layer.
            model.transform.GetComponentInChildren<MeshRenderer>().gameObject.layer = LayerMask.NameToLayer("UI");
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            itemData.rocketName.text = data[i].name;
            itemData.priceText.text = data[i].Price.ToShortenedString();
            itemData.damage.SetValue(data[i].damage);
            itemData.desc.text = data[i].desc;
            itemData.index = i;
            // itemData is declared inside the loop, so each listener captures its own card.
            itemData.buyButton.onClick.AddListener(() => {
                GameController.inst.NewRocket(itemData.index);
            });
            itemData.lockedItemText.SetValue(i + 5);
        }
        // The height counts every entry, including null ones, which matches the slot positions
        // above.
        container.GetComponent<RectTransform>().sizeDelta = new Vector2(0, totalHeight());
        container.transform.localPosition = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Example: 20 entries with margins 100 and 50 give 20 * 480 + 150 = 9750.
    /// </summary>
    float totalHeight() {
        return GameController.inst.GetRocketManager().rocketData.Length * 480 + topMargin + bottomMargin;
    }

    /// <summary>
    /// ScrollRect's vertical position 1 is the top. Example with 20 entries, margins 100 and 50,
    /// Level 12: card 7 starts at 3460, so the position is 1 - 3460 / 9750, about 0.645. Levels up
    /// to 5 scroll to the first card.
    /// </summary>
    void Update() {
        if(needToScrol) {
            int needItemPos = GameController.inst.Level - 5;
            needItemPos = Mathf.Max(0, needItemPos);
            float needHeight = 480 * needItemPos + topMargin;
            float normalizedPos = 1 - needHeight / totalHeight();
            scrollRect.normalizedPosition = new Vector2(0f, normalizedPos);
        }
        needToScrol = false;
    }

    /// <summary>
    /// Shows an interstitial ad before dismissing the dialog.
    /// </summary>
    public void close() {
        AdManager.inst.ShowInterstitial();
        dismis();
    }
}
