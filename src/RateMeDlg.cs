/*
 * A pick of four or five stars opens an external page first; every pick then returns to the game.
 */
using UnityEngine;

public class RateMeDlg : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}

    public void ClickStar(int s)
    {
        if (s > 3)
        {
            Application.OpenURL("market://details?id=YOUR_ID");
        }
        Close();
    }

    public void Close()
    {
        GameController.inst.GoToGame();        
    }
}
