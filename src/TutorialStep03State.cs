/*
 * Third tutorial step: it animates the finger from the first occupied cell to the first launcher
 * and advances when ROCKET_PLACED_TO_LAUNCHER fires. It enables rocket drag and launching and
 * locks the other controls. Exit restores every button it locked and hides the finger.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using ByTheTale.StateMachine;

public class TutorialStep03State : State
{
	Tutorial tutorial;

	Vector3 pos1;
	Vector3 pos2;

	Sequence dragSequence;

	public override void Enter()
	{
		base.Enter();

		EventManager.StartListening(GameEvent.ROCKET_PLACED_TO_LAUNCHER, Next);

		tutorial = Tutorial.Instance;
		GameController.inst.allowRocketDrag = true;

		GameController.inst.allowLaunch = true;

		tutorial.finger.SetActive(true);
		tutorial.buyButton.Interactable = false;
		tutorial.shopButton.Interactable = false;
		tutorial.upgradeButton.Interactable = false;
		tutorial.boostPanel.interactable = false;
		tutorial.crystalsShopButton.Interactable = false;
		// Unlike the second step's search, this overwrites platform1 with the first occupied cell;
		// if there is none, platform1 keeps its earlier value.
		FindPlatform();

		pos1 = WorldToScreen.Convert(tutorial.platform1.position, tutorial.finger.GetComponent<Graphic>().canvas);
		// The target is launchers[0], converted to the finger canvas's space in the same way as
		// the cell position.
		pos2 = WorldToScreen.Convert(GameController.inst.launchers[0].transform.position, tutorial.finger.GetComponent<Graphic>().canvas);
		tutorial.finger.transform.localPosition = pos1;
		tutorial.transform.localPosition = Vector3.zero;
		

		dragSequence = DOTween.Sequence();
		dragSequence.PrependInterval(0.5f);
		dragSequence.OnStart(() => {
			tutorial.fingerAnimator.SetTrigger("Drag");
		});
		dragSequence.Append(tutorial.finger.transform.DOLocalMove(pos2, 1.2f));
		dragSequence.Append(tutorial.finger.transform.DOLocalMove(pos2, 0.5f));
		dragSequence.OnComplete(() =>
		{
			tutorial.fingerAnimator.SetTrigger("Idle");
		});

		dragSequence.Play().SetLoops(-1);
	}

	public override void Execute()
	{
		base.Execute();
	}

	public override void Exit()
	{
		EventManager.StopListening(GameEvent.ROCKET_PLACED_TO_LAUNCHER, Next);
		dragSequence.Kill();
		// Re-enables the five controls that Enter locked, so later steps start with an unlocked UI
		// unless they lock it again.
		tutorial.buyButton.Interactable = true;
		tutorial.shopButton.Interactable = true;
		tutorial.upgradeButton.Interactable = true;
		tutorial.boostPanel.interactable = true;
		tutorial.crystalsShopButton.Interactable = true;
		tutorial.finger.SetActive(false);
		base.Exit();
	}

	public void Next()
	{
		Tutorial.Instance.nextStep();
	}

	/// <summary>
	/// Stops at the first cell whose Empty is false.
	/// </summary>
	public void FindPlatform()
	{
		CellPlace[] cells = GameController.inst.cells;

		for(int i = 0; i < cells.Length; i++)
		{
			if (cells[i].cell.Empty == false)
			{
				tutorial.platform1 = cells[i].transform;
				return;
			}
		}
	}
}
