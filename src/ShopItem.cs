/*
 * Drives one shop card for the rocket at index: game events switch it between coin purchase,
 * crystal purchase, ad offer and locked states, and every frame its model parts shrink and slide
 * as the card nears the scroll view's top or bottom edge. Awake subscribes the handlers and takes
 * the two scaler transforms from the model container's parents. Start finds the scroll view, runs
 * a first state update and records the scalers' rest positions, which Update offsets from.
 * OnDestroy removes the same six handlers. Ad purchases pass GiveRocket and OnAdFail to the ad
 * provider as callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour {
	public Transform modelContainer;
	public int index;
	public Text rocketName;
	public Text priceText;
	public UIBar damage;
	public Text desc;
	public Button buyButton;
	public Button rocketForAdButton;
	public Button rocketForCrystalButton;
	public Button rocketForCrystalButtonDis;
	public Text crystalPriceText;
	public Text crystalPriceTextDis;
	public Image crystalButtonIcon;
	public Image buyButtonIcon;
	public GameObject lockedMessage;
	public UIBar lockedItemText;
	public Image lockedRocketImage;

	GridLayout grid;
	RectTransform itemRect;
	RectTransform scrollViewRect;
	/// <summary>
	/// Reused buffer for the scroll view's world corners; GetWorldCorners fills 0 with bottom-left
	/// and 1 with top-left.
	/// </summary>
	Vector3[] corners;
	float top;
	float bottom;
	/// <summary>
	/// Both factors stay in 0..1 after clamping; 1 means full size, 0 means fully shrunk.
	/// </summary>
	float topFactor;
	float bottomFactor;
	Transform topScaler;
	Transform bottomScaler;
	/// <summary>
	/// Rest positions captured once in Start; Update computes every offset from these, not from the
	/// current position.
	/// </summary>
	Vector3 startPosT;
	Vector3 startPosB;

	void Awake () {
        EventManager.StartListening(GameEvent.NEW_ROCKET_PLACED, UpdateItemState);
        EventManager.StartListening(GameEvent.BUY_ROCKET, UpdateItemState);   
        EventManager.StartListening(GameEvent.CASTLE_IMPACT, UpdateItemState);
        EventManager.StartListening(GameEvent.CRYSTALS_CHANGED, UpdateItemState);
        EventManager.StartListening(GameEvent.REWARDED_VIDEO_LOADED, UpdateAdButtonState);
        EventManager.StartListening(GameEvent.REWARDED_VIDEO_SUCCESS, UpdateAdButtonState);

        corners = new Vector3[4];    
        // The grandparent is scaled for the top edge and the parent for the bottom edge, so both
        // scales multiply on the model.
        topScaler = modelContainer.parent.parent;
        bottomScaler = modelContainer.parent;
	}

    void Start () {
        grid = transform.parent.GetComponent<GridLayout>();
        itemRect = GetComponent<RectTransform>();
        // The scroll view rect is taken from three levels above this card.
        scrollViewRect = transform.parent.parent.parent.GetComponent<RectTransform>();
        
        UpdateItemState();
        
        // Rest positions are read only after the first state update.
        startPosT = topScaler.transform.localPosition;
        startPosB = bottomScaler.transform.localPosition; 
    }

    // A destroyed card stops listening, so the events never reach it.
    void OnDestroy() {
        EventManager.StopListening(GameEvent.NEW_ROCKET_PLACED, UpdateItemState);
        EventManager.StopListening(GameEvent.BUY_ROCKET, UpdateItemState);
        EventManager.StopListening(GameEvent.CASTLE_IMPACT, UpdateItemState);
        EventManager.StopListening(GameEvent.CRYSTALS_CHANGED, UpdateItemState);
        EventManager.StopListening(GameEvent.REWARDED_VIDEO_LOADED, UpdateAdButtonState);
        EventManager.StopListening(GameEvent.REWARDED_VIDEO_SUCCESS, UpdateAdButtonState);
    }

    public void OnEnable() {
        UpdateAdButtonState();
    }
    
    /// <summary>
    /// Picks the card's state from the player level. Example at Level 10: indexes 0 to 6 get the
    /// coin buy button, index 5 may swap it for the ad button, indexes 7 and 8 are crystal-only,
    /// index 9 shows the locked message with its model, and indexes above 10 show the locked image.
    /// Index 0 is always buyable with coins.
    /// </summary>
    void UpdateItemState() {
        double price = GameController.inst.GetRocketManager().GetRocketPrice(index);
        priceText.text = price.ToShortenedString();
        bool canBuy = (GameController.inst.Level - 4 >= index) || index == 0;
        buyButton.gameObject.SetActive(canBuy);
        lockedMessage.gameObject.SetActive(!canBuy);
        rocketForCrystalButton.gameObject.SetActive(false);
		rocketForCrystalButtonDis.gameObject.SetActive(false);
        // Runs after the buy button is set, so an ad offer can replace it.
        UpdateAdButtonState(); 
		// The rockets two and three levels below the player are sold only for crystals; the
		// disabled twin button is shown when crystals are short.
		if((GameController.inst.Level - 2 == index || GameController.inst.Level - 3 == index) && index > 0){
			buyButton.gameObject.SetActive(false);
			lockedMessage.SetActive(false);
			int cost = GameController.inst.GetRocketManager().GetRocketPriceInCrystals(index);
			crystalPriceText.text = ""+cost;
			crystalPriceTextDis.text = ""+cost;
			bool canBUyCrystales = cost <= GameController.inst.Crystals;
			rocketForCrystalButton.gameObject.SetActive(canBUyCrystales);
			rocketForCrystalButtonDis.gameObject.SetActive(!canBUyCrystales);

		}else{
			// Coins must be strictly above the price for the buy color; an equal amount shows the
			// alert color.
			Color btnColor = (price < GameController.inst.Coins) ? UIController.inst.buyButtonColor : UIController.inst.alertColor;
			buyButton.GetComponent<Image>().color = btnColor;
			priceText.color = btnColor;
			buyButtonIcon.color = btnColor;
		}
		bool available = GameController.inst.Level >= index;
		modelContainer.gameObject.SetActive(available);
		lockedRocketImage.enabled = !available;
	}

	/// <summary>
	/// top and bottom are world distances from this card to the scroll view's top and bottom edges,
	/// plus offsets that depend on orientation. tanh turns them into scale factors: a distance of
	/// 0.5 gives about 0.46, 2 gives about 0.96, and negative distances clamp to 0.
	/// </summary>
	void Update () {
		
		scrollViewRect.GetWorldCorners(corners);
		
        if(Screen.width > Screen.height){
            top = corners[1].y - transform.position.y + 0.65f;
            bottom = transform.position.y - corners[0].y + 0.6f;
        }
        else {
            top = corners[1].y - transform.position.y + 1.25f;
            bottom = transform.position.y - corners[0].y - 1.06f;
        }

		topFactor = Mathf.Clamp01((float)System.Math.Tanh(top));
		bottomFactor = Mathf.Clamp01((float)System.Math.Tanh(bottom));

		topScaler.localScale = new Vector3(topFactor, topFactor, topFactor);
		bottomScaler.localScale = new Vector3(bottomFactor, bottomFactor, bottomFactor);

		// Recomputed without the offsets; the shift below uses the raw distance, grows as the part
		// shrinks, and is zero at factor 1.
		top = corners[1].y - transform.position.y;
        bottom = transform.position.y - corners[0].y;

        topScaler.localPosition = new Vector3(startPosT.x, startPosT.y - (top * 100f / 2f - 10f)      * ( 1f - topFactor), startPosT.z);

        if (Screen.width > Screen.height){
            bottomScaler.localPosition = new Vector3(startPosB.x, startPosB.y - (bottom * 100f / 2f + 40f) * ( 1f - bottomFactor), startPosB.z);
        }
        else{
            bottomScaler.localPosition = new Vector3(startPosB.x, startPosB.y - (bottom * 100f / 2f)      * ( 1f - bottomFactor), startPosB.z);
            topScaler.localPosition = new Vector3(startPosT.x, startPosT.y - (top * 100f / 2f - 10f)      * ( 1f - topFactor), startPosT.z);
        }
    }

    /// <summary>
    /// Only the rocket five levels below the player can be had for an ad, and never index 0. For
    /// that card the buy button is active exactly when the ad button is not; every other card just
    /// hides the ad button.
    /// </summary>
    public void UpdateAdButtonState() {
        if(GameController.inst.Level - 5 == index && index > 0) {
            bool state = AdManager.inst.isRewardedVideoLoaded && GameController.inst.CanGetRocketForAd;
            rocketForAdButton.gameObject.SetActive(state);
		    buyButton.gameObject.SetActive(!state);
        } else {
            rocketForAdButton.gameObject.SetActive(false);
        }
    }

	public void BuyRocketForCrystal(){
		GameController.inst.GetRocketManager().NewRocketForCrystal(index);
	}

    /// <summary>
    /// Does nothing without a loaded video, and raises NO_MORE_SLOTS without showing an ad when
    /// there is no empty cell. The callbacks are assigned on the shared provider right before
    /// showing, which replaces any callbacks set earlier by another card or window.
    /// </summary>
    public void ShowAd() {
        if (!AdManager.inst.isRewardedVideoLoaded)
            return;
		if(GameController.inst.GetRocketManager().FindEmptyCell() == null){
			EventManager.TriggerEvent(GameEvent.NO_MORE_SLOTS);
			return;
		}
        EventManager.TriggerEvent(GameEvent.ROCKET_FOR_AD_PRESSED);

        AdManager.inst.adProvider.OnRewardedVideoSuccess = GiveRocket;
        AdManager.inst.adProvider.OnRewardedVideoFail = OnAdFail;

        AdManager.inst.ShowRewardedVideo();
    }

    public void OnAdFail() {
        EventManager.TriggerEvent(GameEvent.ROCKET_FOR_AD_FAIL);
    }

    /// <summary>
    /// Places a new rocket for this card's index and starts the ad cooldown.
    /// </summary>
    public void GiveRocket() {
        EventManager.TriggerEvent(GameEvent.ROCKET_FOR_AD_SUCCESS);
        GameController.inst.GetRocketManager().PlaceNewRocket(index, false);
        GameController.inst.StartRocketForAdCooldown();
    }
}
