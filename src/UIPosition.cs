/*
 * Every frame, and also in edit mode, copies onto this object the local position of one of two
 * reference rects. It uses iphoneX when the safe area starts above the screen's bottom edge, and
 * def otherwise.
 */
using UnityEngine;

[ExecuteAlways]
public class UIPosition : MonoBehaviour {
	public RectTransform def;
	public RectTransform iphoneX;

	void Start () {
		
	}
	
	void Update () {
		if(def != null && iphoneX != null) {
			RectTransform trans = Screen.safeArea.y > 0 ? iphoneX : def;
			this.gameObject.transform.localPosition = trans.transform.localPosition;
		}
	}
}
