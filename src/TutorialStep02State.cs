/*
 * Second tutorial step: it animates a finger dragging from one occupied cell to another. It locks
 * the buttons, enables rocket drag and stores two non-empty cells on Tutorial. The finger hides
 * when NEW_ROCKET_LEVEL fires, and Exit unsubscribes and kills the loop.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using ByTheTale.StateMachine;

public class TutorialStep02State : State
{
	Tutorial tutorial;

	Vector3 pos1;
	Vector3 pos2;

	Sequence dragSequence;

	public override void Enter()
	{
		base.Enter();
			
		// Exit removes this listener, so later NEW_ROCKET_LEVEL events leave the finger alone.
		EventManager.StartListening(GameEvent.NEW_ROCKET_LEVEL, hideFinger);
		tutorial = Tutorial.Instance;
		tutorial.buyButton.Interactable = false;
		tutorial.shopButton.Interactable = false;
		tutorial.upgradeButton.Interactable = false;
		tutorial.boostPanel.interactable = false;
		tutorial.crystalsShopButton.Interactable = false;
		FindPlatforms();

		GameController.inst.allowRocketDrag = true;

		// With fewer than two occupied cells, no positions or animation are set up.
		if(tutorial.platform1 != null && tutorial.platform2 != null)
		{
			pos1 = WorldToScreen.Convert(tutorial.platform1.position, tutorial.finger.GetComponent<Graphic>().canvas);
			pos2 = WorldToScreen.Convert(tutorial.platform2.position, tutorial.finger.GetComponent<Graphic>().canvas);
			tutorial.transform.position = Vector3.zero;
			tutorial.transform.localPosition = Vector3.zero;
			tutorial.finger.transform.localPosition = pos1;

			dragSequence = DOTween.Sequence();
			dragSequence.PrependInterval(0.5f);
			dragSequence.OnStart(() => {
				tutorial.fingerAnimator.SetTrigger("Drag");
			});
			// Both appends go to pos2: 1.2 s of movement, then a 0.5 s hold in place, and each
			// loop also includes the 0.5 s lead-in interval.
			dragSequence.Append(tutorial.finger.transform.DOLocalMove(pos2, 1.2f));
			dragSequence.Append(tutorial.finger.transform.DOLocalMove(pos2, 0.5f));
			dragSequence.OnComplete(() =>
			{
				tutorial.fingerAnimator.SetTrigger("Idle");
			});

			dragSequence.Play().SetLoops(-1);
		}
	}

	void hideFinger()
	{
		tutorial.finger.SetActive(false);
	}

	public override void Execute()
	{
		base.Execute();
	}

	public override void Exit()
	{
		EventManager.StopListening(GameEvent.NEW_ROCKET_LEVEL, hideFinger);
		dragSequence.Kill();
		base.Exit();
	}

	/// <summary>
	/// platform1 takes the first occupied cell and platform2 the last one after it. For example,
	/// occupied cells 2, 5 and 7 give 2 and 7. A platform1 that was already set on Tutorial is
	/// kept, and every occupied cell then overwrites platform2 in turn.
	/// </summary>
	void FindPlatforms()
	{
		CellPlace[] cells = GameController.inst.cells;

		for(int i = 0; i < cells.Length; i++)
		{
			if (cells[i].cell.Empty == false)
			{
				if (tutorial.platform1 == null)
				{
					tutorial.platform1 = cells[i].transform;
				}
				else
				{
					tutorial.platform2 = cells[i].transform;
				}
			}
		}
	}
}
