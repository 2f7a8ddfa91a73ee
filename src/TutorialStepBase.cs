/*
 * State base whose OnClick rejects every click by returning false unless a subclass overrides it.
 */
using UnityEngine;

using ByTheTale.StateMachine;

public class TutorialStepBase : State
{
	public virtual bool OnClick(string name)
		{
			return false;
		}
}
