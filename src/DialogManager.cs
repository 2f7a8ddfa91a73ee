/*
 * Shows one dialog at a time from the portrait or landscape DialogList chosen in Awake, blocking
 * the listed canvas groups and hiding scene objects while a dialog is open. showDialog finds a
 * dialog by its getID and hands it the parameters. It activates that dialog, or pushes it onto a
 * stack when one is already showing. closeDialog pops the most recently queued dialog, and input,
 * focus and the scene UI return only once the stack is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public interface IDialogListener 
{
    void onDialogResult(BaseDialog.BUTTON_ID buttonID);
}

public class DialogManager : MonoBehaviour {

    public enum DIALOG_ID {
        EMPTY = 0,
        OfflineEarningsDlg,
        CrystalsShopDlg,
        RateMeDlg,
        InAppPurchaseResult,
        ShopPurchaseResult,
        NewRocketDlg,
        UpgradeRocketDlg,
        Shop,
        BoosterShop
    };

    public int DRAW_ORDER_START=10;

    public GameObject m_UI;
    public GameObject m_building;
    public GameObject m_platform;
    public GameObject m_light;
    public Sprite[] m_blurImgs;
    public List<CanvasGroup> m_needDisabled;
    public GameObject m_waitScreen;

    List<GameObject> m_dialogs;
    public DialogList m_dialogsPortrait;
    public DialogList m_dialogsLandscape;

    GameObject m_currentDialog;
    List<GameObject> m_stack = new List<GameObject>();
    public GameObject m_waiting;

    /// <summary>
    /// Orientation is read once here, so the list does not change if the screen rotates later; all
    /// dialogs start inactive.
    /// </summary>
    void Awake()
    {
        if (Screen.width > Screen.height)
        {
            m_dialogs = m_dialogsLandscape.Dialogs;
        }
        else
        {
            m_dialogs = m_dialogsPortrait.Dialogs;
        }
        
        foreach (var dlg in m_dialogs)
        {
            if (dlg != null)
            {
                dlg.SetActive(false);
            }
        }
    }

    public void showDialog(DIALOG_ID id, DialogsParam p = null)
    {
        showDialog(id, null, p);
    }

    public void showDialog(DIALOG_ID id, IDialogListener callback, DialogsParam p = null)
    {
        Debug.Log("*** Show dialog: " + id + "  ******");

        // Blocking happens before any check, so a repeated request for the open dialog also leaves
        // the groups disabled until the stack empties.
        foreach (var c in m_needDisabled)
        {
            c.interactable = false;
        }

        // Asking again for the current dialog refreshes it via Invalidate instead of queuing a
        // duplicate.
        if (isShowDialog(id))
        {
            m_currentDialog.GetComponent<BaseDialog>().Invalidate();
            return;
        }

        // The listener travels inside the parameters under "callback"; an existing entry with that
        // key is kept over the new listener.
        if (callback != null)
        {
            if (p == null)
            {
                p = new DialogsParam();
            }

            if (!p.getParams().ContainsKey("callback"))
            {
                p.addParam("callback", callback);
            }
        }

        foreach (GameObject dlg in m_dialogs)
        { 
            if (dlg != null && dlg.GetComponent<BaseDialog>() != null)
            {
                DialogManager.DIALOG_ID t = dlg.GetComponent<BaseDialog>().getID();
                Debug.Log(t);
                if (t == id)
                {
                    dlg.GetComponent<BaseDialog>().setParam(p);

                    // Queued dialogs only receive their parameters here and stay inactive;
                    // closeDialog shows them in reverse order, so with A open, requesting B then C
                    // shows C next, then B.
                    if (m_currentDialog != null)
                    {
                        m_stack.Add(dlg);
                    }
                    else
                    {
                        m_currentDialog = dlg;
                        dlg.SetActive(true);
                        updateBlur();
                        hideUI();
                    }
                    break;
                }
            }
        }
    }

    void hideUI()
    {
        // m_UI is toggled only in portrait; in landscape its state is left as it is.
        if (Screen.width < Screen.height && m_UI != null)
        {
            m_UI.SetActive(false);
        }

        if(m_building != null)
            m_building.SetActive(false);
        if(m_light != null)
            m_light.SetActive(false);
    }

    void showUI()
    {
        
        if (Screen.width < Screen.height && m_UI != null)
        {
            m_UI.SetActive(true);
        }
        
        if (m_building != null)
            m_building.SetActive(true);
        if (m_light != null)
            m_light.SetActive(true);
    }

    /// <summary>
    /// With no argument this closes whatever is current; passing a dialog that is queued but not
    /// current does nothing, since only the current id is compared.
    /// </summary>
    public void closeDialog(BaseDialog dlg=null)
    {
        if (m_currentDialog == null)
        {
            return;
        }

        DialogManager.DIALOG_ID curId = m_currentDialog.GetComponent<BaseDialog>().getID();
        DialogManager.DIALOG_ID id = (dlg == null) ? curId : dlg.getID();
        Debug.Log("*** Close dialog: " + name + "  ******");

        if (curId == id)
        {
            m_currentDialog.SetActive(false);
            if (m_stack.Count > 0)
            {
                m_currentDialog = m_stack[m_stack.Count - 1];
                m_stack.RemoveAt(m_stack.Count - 1);
                m_currentDialog.SetActive(true);
                updateBlur();
            }
            else
            {
                m_currentDialog = null;
                foreach (var c in m_needDisabled)
                {
                    c.interactable = true;
                }
                // Focus returns to the main UI's first button, the same two steps
                // BaseDialog.OnEnable uses for dialogs.
                UIController.inst.firstSelected.GetComponent<UIButton>().OnSelect(null);
                EventSystem.current.SetSelectedGameObject(UIController.inst.firstSelected);
                showUI();

            }
        }
    }
	
    /// <summary>
    /// The castle level picks the blur sprite: level 2 uses m_blurImgs[2], while a level past the
    /// array or a null entry leaves the dialog's sprite unchanged.
    /// </summary>
    void updateBlur()
    {
        if (GameController.inst.loadedData.castleLevel < m_blurImgs.Length)
        {
            Sprite spr = m_blurImgs[GameController.inst.loadedData.castleLevel];
            if (spr != null)
            {
                m_currentDialog.GetComponent<BaseDialog>().setBlurImg(spr);
            }
        }
    }

    public bool isShowDialog(DIALOG_ID id = DIALOG_ID.EMPTY)
    {
        // EMPTY means any dialog, so isShowDialog() tells whether one is open at all.
        if (id == DIALOG_ID.EMPTY)
        {
            return m_currentDialog != null;
        }
        else
        {
            if (m_currentDialog != null && m_currentDialog.GetComponent<BaseDialog>().getID() == id)
            {
                return true;
            }
            return false;
        }
    }

    public void ShowWait(bool show)
    {
        if (m_waitScreen != null)
        {
            m_waitScreen.SetActive(show);
        }
    }
}
