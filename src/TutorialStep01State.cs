/*
 * First tutorial step: it points the finger at the buy button and locks the shop, upgrade, boost
 * and crystal controls along with camera drag. It loops a press animation until a click named
 * btnBuyRocket advances the tutorial.
 */
using UnityEngine;
using DG.Tweening;
using ByTheTale.StateMachine;

public class TutorialStep01State : State
{
	Tutorial tutorial;

	Sequence pushSequence;

	public override void Enter()
	{
		base.Enter();
		tutorial = Tutorial.Instance;
		tutorial.finger.transform.position = tutorial.buyButtonPos.transform.position;
		tutorial.shopButton.Interactable = false;
		tutorial.upgradeButton.Interactable = false;
		tutorial.boostPanel.interactable = false;
		tutorial.crystalsShopButton.Interactable = false;
		GameController.inst.allowCameraDrag = false;

		pushSequence = DOTween.Sequence();
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(-30, 0, 30), 0.5f)); 
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(0, 0, 30), 1f));
		pushSequence.Play().SetLoops(-1);
	}

	/// <summary>
	/// Returns true only for the buy-rocket button, after it advances to the next step; any other
	/// name returns false.
	/// </summary>
	public override bool OnClick(string name)
	{
		if (name == "btnBuyRocket")
		{
			Tutorial.Instance.nextStep();
			return true;
		}

		return false;
	}

	public override void Execute()
	{
		base.Execute();
	}

	public override void Exit()
	{
		pushSequence.Kill();
		base.Exit();
	}

	public void Next()
	{
	}
}
