/*
 * On each enable, resets to full opacity and then fades over time seconds before deactivating
 * itself. It fades a CanvasGroup when one is present and otherwise the alpha of a Graphic's color.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerHider : MonoBehaviour {
    public float time;
	
	CanvasGroup canvasGroup;
	float timer;
	Graphic graphic;
	Color tmpColor;
	
	void Awake () {
		canvasGroup = GetComponent<CanvasGroup>();
		if(canvasGroup == null) {
			graphic = GetComponent<Graphic>();
		}
	}
	
	void OnEnable () {
		if(canvasGroup != null) {
			canvasGroup.alpha = 1f;
		} else if(graphic != null) {
			tmpColor = graphic.color;
			tmpColor.a = 1f;
			graphic.color = tmpColor;
		}
		timer = time;
	}
	
	void Update() {
		timer -= Time.deltaTime;
		if(canvasGroup != null) {
			canvasGroup.alpha = timer / time;
		} else if(graphic != null) {
			tmpColor = graphic.color;
			tmpColor.a = timer / time;
			graphic.color = tmpColor;
		}
		
		// Deactivating means the next OnEnable resets alpha and timer, so enabling the object
		// again replays the fade.
		if(timer <= 0) {
			this.gameObject.SetActive(false);
		}
	}
}
