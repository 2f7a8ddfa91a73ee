/*
 * Final tutorial state: on entering, it runs the base Enter and hides the tutorial finger.
 */
using UnityEngine;

using ByTheTale.StateMachine;

public class TutorialStepEnd : State
{
	public override void Enter()
	{
		base.Enter();
		Tutorial.Instance.finger.SetActive(false);
	}
}
