/*
 * Groups static haptic-style triggers for warning, error, success, three impact strengths and
 * selection change, callable without an instance.
 */
using UnityEngine;

public class TapticEngine : MonoBehaviour {

	public static void TriggerWarning(){
	}
	public static void TriggerError(){
	}
	public static void TriggerSuccess(){
	}
	public static void TriggerLight(){
	}
	public static void TriggerMedium(){
	}
	public static void TriggerHeavy(){
	}
	public static void TriggerSelectionChange(){
	}
}
