/*
 * Upgrade offer dialog. It shows the rocket being bought (rocketToUpgradeLevel) beside the rocket
 * at Level - 4, and grants the latter for a rewarded ad or for CRYSTALS_PRICE crystals. Each
 * enable rebuilds both models, and the ad button's alpha tracks video readiness every frame.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0649
#pragma warning disable CS0168

public class UpgradeRocketWindow : BaseDialog {
    public Text nameLabelCurrentRocket;
    public Transform modelContainerCurrentRocket;
    public Text nameLabelUpgradeRocket;
    public Transform modelUpgradeCurrentRocket;
    public CanvasGroup adBtn;

    public CanvasGroup crystalsBtn;

    public Text priceInCrystals;

    public override DialogManager.DIALOG_ID getID() {
        return DialogManager.DIALOG_ID.UpgradeRocketDlg;
    }

    void OnEnable() {
        priceInCrystals.text = "X" + GameController.inst.CRYSTALS_PRICE;
        // Only a visual hint: UpgradeForCrystals checks the balance again.
        crystalsBtn.alpha = GameController.inst.Crystals >= GameController.inst.CRYSTALS_PRICE ? 1f : 0.5f;
        MakeWindow();
    }

    void Update() {
        adBtn.alpha = AdManager.inst.isRewardedVideoLoaded ? 1f : 0.5f;
    }

    public void MakeWindow() {
        //Remove current and upgrade models
        if (modelContainerCurrentRocket.childCount > 0) Destroy(modelContainerCurrentRocket.GetChild(0).gameObject);
        if (modelUpgradeCurrentRocket.childCount > 0) Destroy(modelUpgradeCurrentRocket.GetChild(0).gameObject);

        int currentLevel = GameController.inst.rocketToUpgradeLevel;
        nameLabelCurrentRocket.text = GameController.inst.GetRocketManager().rocketData[currentLevel].name;
        GameObject curModel = Instantiate(GameController.inst.GetRocketManager().rocketData[currentLevel].model, modelContainerCurrentRocket);
        curModel.transform.GetComponentInChildren<MeshRenderer>().gameObject.layer = LayerMask.NameToLayer("UI");
        curModel.transform.localScale = Vector3.one;
        curModel.transform.localPosition = Vector3.zero;
        // This sets the world rotation, so the tilt ignores the container's own rotation.
        curModel.transform.rotation = Quaternion.Euler(15f, 0f, 0f);

        // Example: at Level 9 the offered rocket is rocketData[5].
        int newLevel = GameController.inst.Level - 4;
        print("upgrade level: " + newLevel);
        nameLabelUpgradeRocket.text = GameController.inst.GetRocketManager().rocketData[newLevel].name;
        GameObject upgrModel = Instantiate(GameController.inst.GetRocketManager().rocketData[newLevel].model, modelUpgradeCurrentRocket);
        upgrModel.transform.GetComponentInChildren<MeshRenderer>().gameObject.layer = LayerMask.NameToLayer("UI");
        upgrModel.transform.localScale = Vector3.one;
        upgrModel.transform.localPosition = Vector3.zero;
        upgrModel.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
    }

    public void UpgradeForAd() {
        if (!AdManager.inst.isRewardedVideoLoaded)
            return;

        // These assignments replace any callbacks set earlier on the shared provider, such as a
        // shop card's.
        AdManager.inst.adProvider.OnRewardedVideoSuccess = TakeUpgradeForAd;
        AdManager.inst.adProvider.OnRewardedVideoFail = OnAdFail;

        AdManager.inst.ShowRewardedVideo();
    }
        
    public void OnAdFail() {}

    /// <summary>
    /// The level is read when the reward arrives, not when the ad started.
    /// </summary>
    public void TakeUpgradeForAd() {
        TakeRocket(GameController.inst.Level - 4);
    }

    /// <summary>
    /// Crystals are deducted before the rocket is granted. If crystals are short, the player is
    /// sent to the crystal shop and this window stays open.
    /// </summary>
    public void UpgradeForCrystals() {
        if(GameController.inst.Crystals >= GameController.inst.CRYSTALS_PRICE) {
            GameController.inst.Crystals -= GameController.inst.CRYSTALS_PRICE;
            TakeRocket(GameController.inst.Level - 4);
        } else GameController.inst.GoToCrystalsShop();
    }

    /// <summary>
    /// Grants the rocket through NewRocketFree, then closes the dialog.
    /// </summary>
    void TakeRocket(int upgrLevel) {
        GameController.inst.GetRocketManager().NewRocketFree(upgrLevel);
        dismis();
    }

    public void Close() {
        // Declining goes on with the coin purchase that the offer stood in for.
        GameController.inst.GetRocketManager().NewRocket(GameController.inst.rocketToUpgradeLevel);
        dismis();
    }
}
