/*
 * Base for the dialogs that DialogManager shows, matched by getID. On enable it moves controller
 * focus to m_firstSelected. It gives subclasses the DialogsParam they were passed, a close path
 * through the manager, and helpers that set the Animator's "open" flag and the blur sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class BaseDialog : MonoBehaviour  {

	public GameObject m_firstSelected;
	public Image m_blurImg;

    protected DialogsParam m_params;

    public delegate void onDialogResult(BUTTON_ID buttonID);

    public enum BUTTON_ID
    {
        OK=0,
        CANCEL=1
    }
    public abstract DialogManager.DIALOG_ID getID();

    public void OnEnable() 
	{
        if (m_firstSelected != null)
        {
            m_firstSelected.GetComponent<UIButton>().OnSelect(null);
            EventSystem.current.SetSelectedGameObject(m_firstSelected);
        }
    }

    public void setParam(DialogsParam p)
    {
        m_params = p;
    }

    public virtual void Invalidate()
    {

    }

    /// <summary>
    /// Closes through the manager, so the next queued dialog or the hidden game UI comes back;
    /// disable only deactivates this object.
    /// </summary>
    protected void dismis()
    {
        GameController.inst.DialogManager.closeDialog(this);
    }

    protected void disable()
    {
        gameObject.SetActive(false);
    }

    public void startAnimOpen()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool("open", true);
        }
    }

    public void startAnimClose()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetBool("open", false);
        }
    }

    public void setBlurImg(Sprite spr)
    {
        if (m_blurImg != null)
        {
            m_blurImg.overrideSprite = spr;
        }
    }

}
