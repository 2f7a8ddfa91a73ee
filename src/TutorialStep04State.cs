/*
 * Fourth tutorial step: it points the finger at the upgrade button and advances when
 * SHOW_BOOST_SHOP fires. The finger starts hidden and appears at once only on level 2; on other
 * levels it waits for TUTORIAL_STEP04_CAN_SHOW.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using ByTheTale.StateMachine;

public class TutorialStep04State : State
{
	Tutorial tutorial;

	Sequence pushSequence;

	public override void Enter()
	{
		base.Enter();
		tutorial = Tutorial.Instance;
		EventManager.StartListening(GameEvent.SHOW_BOOST_SHOP, Next);
		// The finger may be shown later by this event instead of on Enter; Exit removes this
		// listener.
		EventManager.StartListening(GameEvent.TUTORIAL_STEP04_CAN_SHOW, ShowFinger);

		// Starts hidden; only ShowFinger makes it visible again during this step.
		tutorial.finger.SetActive(false);

		if (GameController.inst.Level == 2)
		{
			ShowFinger();
		}
	}

	/// <summary>
	/// Locks the shop, buy and crystal buttons and camera drag but leaves the upgrade button and
	/// boost panel usable, then loops the press animation on the finger.
	/// </summary>
	void ShowFinger()
	{
		tutorial.finger.SetActive(true);
		tutorial.finger.transform.position = tutorial.upgradeButtonPos.transform.position;
		tutorial.shopButton.Interactable = false;
		tutorial.buyButton.Interactable = false;
		tutorial.crystalsShopButton.Interactable = false;
		GameController.inst.allowCameraDrag = false;

		pushSequence = DOTween.Sequence();
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(-30, 0, 30), 0.5f)); 
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(0, 0, 30), 1f));
		pushSequence.Play().SetLoops(-1);
	}

	public override void Execute()
	{
		base.Execute();
	}

	public override void Exit()
	{
		EventManager.StopListening(GameEvent.SHOW_BOOST_SHOP, Next);
		EventManager.StopListening(GameEvent.TUTORIAL_STEP04_CAN_SHOW, ShowFinger);
		pushSequence.Kill();
		base.Exit();
	}

	public void Next()
	{
		Tutorial.Instance.nextStep();
	}
}
