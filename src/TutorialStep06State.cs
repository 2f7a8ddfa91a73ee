/*
 * Sixth tutorial step: it shows the laser tutorial object with a pressing finger on it, locks the
 * other controls and camera drag, and advances on LASER_SHOT. Exit turns the banner ad on, hides
 * both objects and unlocks everything that Enter locked.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using ByTheTale.StateMachine;

public class TutorialStep06State : State
{
	Tutorial tutorial;

	Vector3 pos1;

	Sequence pushSequence;

	public override void Enter()
	{
		base.Enter();
			
		EventManager.StartListening(GameEvent.LASER_SHOT, Next);
		tutorial = Tutorial.Instance;
		tutorial.buyButton.Interactable = false;
		tutorial.shopButton.Interactable = false;
		tutorial.upgradeButton.Interactable = false;
		tutorial.boostPanel.interactable = false;
		tutorial.crystalsShopButton.Interactable = false;
		tutorial.laserTutorial.SetActive(true);
		// Reparents the finger under Tutorial, undoing any move into the booster shop, before
		// placing it on the laser tutorial object.
		tutorial.finger.transform.parent = tutorial.transform;
		tutorial.finger.transform.position = tutorial.laserTutorial.transform.position;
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
		AdManager.inst.ShowBanner(true);
		EventManager.StopListening(GameEvent.LASER_SHOT, Next);
		pushSequence.Kill();
		tutorial.laserTutorial.SetActive(false);
		tutorial.finger.SetActive(false);
		tutorial.buyButton.Interactable = true;
		tutorial.shopButton.Interactable = true;
		tutorial.upgradeButton.Interactable = true;
		tutorial.boostPanel.interactable = true;
		tutorial.crystalsShopButton.Interactable = true;
		// Camera drag, which Enter disabled, is turned back on here along with the five buttons.
		GameController.inst.allowCameraDrag = true;
		base.Exit();
	}

	public void Next()
	{
		Tutorial.Instance.nextStep();
	}
}
