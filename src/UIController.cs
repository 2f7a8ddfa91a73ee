/*
 * Persistent UI root kept as a single static instance. At Awake it chooses the portrait or
 * landscape layout from the screen's aspect, takes that layout's damage popups, and listens for
 * NO_MORE_SLOTS to show a warning. It also toggles the header, footer and building HP panels. Once
 * Enable3DFooter(true) has run, ShowFooter keeps the 2D footer hidden.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIController : MonoBehaviour {
	public static UIController inst;
	public Layout portraitLayout;
	public Layout landscapeLayout;
	Layout workLayout;
	public GameObject firstSelected;
	public GameObject noMoreRocketSlotsWarning;
	DamagePopUpsController damagePopUps;

	public GameObject inGameUIHeader;
	public GameObject inGameUIFooter;
	public GameObject buildingHP;
	public GameObject inGameUIFooter3D;
	public GameObject shopWindow;
	public GameObject tutorial;
	public Color alertColor;
	public Color alertColorDisable;
	public Color buyButtonColor;

	#region Windows
	public GameObject[] allWindows;
	#endregion
	bool footer3D;

	void OnEnable(){
		Debug.Log("********************* uicontroller2");
	}

	void Awake(){
		Debug.Log("********************* uicontroller");
		
		// The first instance wins and later copies remove themselves.
		if (inst == null)
			inst = this;
		else if(inst != this) {
			// A duplicate destroys its object and stops here, so it neither listens nor persists.
			Destroy(this.gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		EventManager.StartListening(GameEvent.NO_MORE_SLOTS, ShowNoMoreRocketSlotsWarning);
        
        //choose portrait / horizontal UI
        if(Screen.width > Screen.height) {
            // The other layout is turned off and the chosen one on below, so only one shows.
            workLayout = landscapeLayout;
            portraitLayout.gameObject.SetActive(false);
        } else {
            workLayout = portraitLayout;
            landscapeLayout.gameObject.SetActive(false);
        }
        workLayout.gameObject.SetActive(true);

		// Popups come from the layout chosen at Awake, so later orientation changes do not switch
		// them.
		damagePopUps = workLayout.damagePopUps;
	}

	void Start () {
		ShowHeader();
		ShowFooter();
	}
	
	void Update () {
		
	}

	//Damage PopUps
	public void showDamagePopUps(double damage, Vector3 pos) {
		// Popups are shown only when isShowDialog returns false for the EMPTY dialog id.
		if(!GameController.inst.DialogManager.isShowDialog(DialogManager.DIALOG_ID.EMPTY))
			damagePopUps.Show(damage, pos);
	}
	//Footer
	public void Enable3DFooter(bool value) {
		// The flag is stored before hiding, so later ShowFooter calls respect it. Passing false
		// only hides the footer now and lets ShowFooter show it again.
		footer3D = value;
		HideFooter();
	}
	public void HideFooter() {
        inGameUIFooter.SetActive(false);
	}
	
	public void ShowFooter() {
        inGameUIFooter.SetActive(!footer3D);
	}
	//Header
	public void ShowHeader() {
        inGameUIHeader.SetActive(true);
	}

	public void HideHeader() {
        inGameUIHeader.SetActive(false);
	}

	public void ShowNoMoreRocketSlotsWarning(){
		noMoreRocketSlotsWarning.SetActive(true);
	}

	public void ShowBuildingHP() {
		buildingHP.SetActive(true);
	}

	public void HideBuildingHP() {
		buildingHP.SetActive(false);
	}
}
