/*
 * Adds click reporting and selection feedback to a Button on the same object. Each click reports
 * the object's name to the tutorial. Selecting shows an optional highlight and tweens an optional
 * target up to scaleTo over 0.2 seconds. Deselecting hides the highlight and tweens the target
 * back to 1.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

using DG.Tweening;

public class UIButton : MonoBehaviour, ISelectHandler, IDeselectHandler {

	public GameObject m_selectableImg;
	public GameObject m_selectableScale;
	public float scaleTo = 1.1f;

	private Button m_button;
	private CanvasGroup m_buttonCanvasGroup;

	void Awake(){
		// A Button component is required here, because the listener is added on it right away.
		m_button = GetComponent<Button>();
		m_button.onClick.AddListener(() => {OnClickEvent();});
		m_buttonCanvasGroup = GetComponent<CanvasGroup>();
	}

	void OnClickEvent(){
		Tutorial.Instance.OnClick(gameObject.name);
	}

	public void OnSelect (BaseEventData eventData){
		Debug.Log("UIButton:OnSelect"+gameObject.name);
		if(m_selectableImg != null){
			m_selectableImg.SetActive(true);
		}
		if(m_selectableScale){
			m_selectableScale.transform.DOScale(scaleTo, 0.2f).SetEase(Ease.OutBounce);
		}
	}

	public void OnDeselect(BaseEventData eventData){
		Debug.Log("UIButton:OnDeselect: " + gameObject.name);
		if(m_selectableImg != null){
			m_selectableImg.SetActive(false);
		}
		if(m_selectableScale){
			m_selectableScale.transform.DOScale(1, 0.2f).SetEase(Ease.OutBounce);
		}
    }

	void setSelectableRect(){
	}
	/// <summary>
	/// Besides interactable, it sets the CanvasGroup alpha to the alpha of the Button's normal or
	/// disabled color, so the fade follows the Button's color settings.
	/// </summary>
	public bool Interactable {
		set {
			if(m_button != null) {
				m_button.interactable = value;
			}
			if(m_buttonCanvasGroup != null && m_button != null) {
				m_buttonCanvasGroup.alpha = value ? m_button.colors.normalColor.a : m_button.colors.disabledColor.a;
			}
		}
	}
}
