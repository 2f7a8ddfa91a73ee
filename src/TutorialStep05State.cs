/*
 * Fifth tutorial step: it waits for TUTORIAL_STEP05_CAN_SHOW before it shows a pressing finger,
 * and it keeps that finger pinned to the laser marker in the booster shop each frame. When
 * LASER_DAMAGE_BOOST_INCREASE fires, it advances the tutorial and closes the dialog.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using ByTheTale.StateMachine;

public class TutorialStep05State : State
{
	Tutorial tutorial;

	Sequence pushSequence;

	public override void Enter()
	{
		base.Enter();

		EventManager.StartListening(GameEvent.LASER_DAMAGE_BOOST_INCREASE, Next);
		EventManager.StartListening(GameEvent.TUTORIAL_STEP05_CAN_SHOW, showFinger);

		tutorial = Tutorial.Instance;
		tutorial.finger.SetActive(false);
		GameController.inst.allowCameraDrag = false;
	}

	void showFinger()
	{
		tutorial.crystalsShopButton.Interactable = false;
		tutorial.finger.SetActive(true);
		GameController.inst.allowCameraDrag = false;

		pushSequence = DOTween.Sequence();
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(-30, 0, 30), 0.5f)); 
		pushSequence.Append(tutorial.finger.transform.DOLocalRotate(new Vector3(0, 0, 30), 1f));
		pushSequence.Play().SetLoops(-1);
	}

	public override void Execute()
	{
		base.Execute();

		// While the finger is visible, each frame reparents it into the booster shop, places it on
		// the laser marker and sets its scale to 0.7. If the shop returns no marker, the finger
		// stays where it is.
		if (tutorial.finger.activeSelf)
		{
			Transform pos = Tutorial.Instance.boosterShop.getLaserTutorialPos();
			if (pos != null)
			{
				tutorial.finger.transform.parent = Tutorial.Instance.boosterShop.getLaserTutorialParent();
				tutorial.finger.transform.position = pos.position;
				tutorial.finger.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			}
		}
	}

	public override void Exit()
	{
		EventManager.StopListening(GameEvent.TUTORIAL_STEP05_CAN_SHOW, showFinger);
		EventManager.StopListening(GameEvent.LASER_DAMAGE_BOOST_INCREASE, Next);
		pushSequence.Kill();
		// Re-enables the crystal shop button that showFinger locked.
		tutorial.crystalsShopButton.Interactable = true;
		base.Exit();
	}

	public void Next()
	{
		Tutorial.Instance.nextStep();
		GameController.inst.DialogManager.closeDialog(null);
	}
}
