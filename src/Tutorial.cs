/*
 * Tutorial state machine: a singleton that keeps the current step as an enum and maps each step to
 * its state class. On its first Update it starts at BUY_ROCKET unless a step was already set, then
 * enters that step's state. nextStep advances in enum order and saves, and OnClick passes clicks
 * to the current state until the tutorial ends.
 */
using UnityEngine;
using ByTheTale.StateMachine;
using UnityEngine.UI;

public class Tutorial : MachineBehaviour
{
	private static Tutorial instance;
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one returned.
    /// </summary>
    public static Tutorial Instance { get { return instance; } }

	public enum TutorialSteps
	{
		/// <summary>
		/// The order matters: nextStep moves to the next value, so inserting a value changes the
		/// sequence.
		/// </summary>
		EMPTY = 0,
		BUY_ROCKET,
		MERGE_ROCKET,
		LAUNCH_ROCKET,
        TAP_UPGRADE,
        BUY_LASER,
        LASER_STRIKE,
		END
	}

	/// <summary>
	/// Until the first Update, setStep(int) only records a step; that step's state is entered
	/// there.
	/// </summary>
	private bool needInit = true;

	private TutorialSteps tutorialStep = TutorialSteps.EMPTY;
    public GameObject finger;
    public UIButton buyButton;
    public UIButton shopButton;
    public UIButton upgradeButton;
    public Button boostPanel;
    public UIButton crystalsShopButton;

    public GameObject buyButtonPos;
    public GameObject upgradeButtonPos;

	[HideInInspector] public Animator fingerAnimator;
	[HideInInspector] public Transform platform1;
	[HideInInspector] public Transform platform2;
    public GameObject laserTutorial;

    public BoostersShopWindow boosterShop;

	void Awake()
	{
		instance = this;
		fingerAnimator = finger.GetComponent<Animator>();
	}

	public override void AddStates()
	{
		AddState<TutorialStep00>();
		AddState<TutorialStep01State>();
		AddState<TutorialStep02State>();
		AddState<TutorialStep03State>();
        AddState<TutorialStep04State>();
        AddState<TutorialStep05State>();
        AddState<TutorialStep06State>();

        AddState<TutorialStepEnd>();

		SetInitialState<TutorialStep00>();
	}

	public bool OnClick(string name)
	{
		Debug.Log("Tutorial:OnClick: "+name);
		if (isEnd())
			return true;
		return currentState.OnClick(name);
	}

	public bool isEnd()
	{
		return tutorialStep == TutorialSteps.END;
	}

	override public void Update()
	{
        if(needInit)
		{
			needInit=false;
            // EMPTY means no step was recorded; a recorded step is kept.
            if (tutorialStep == TutorialSteps.EMPTY)
			{
			   tutorialStep = TutorialSteps.BUY_ROCKET;
			}
            changeState();
		}

	    base.Update();
	}

	public TutorialSteps getStep()
	{
		return tutorialStep;
	}

	public void setStep(int step)
	{
        // Only records the step; its state is entered at the next changeState call, such as the
        // first Update.
        tutorialStep = (TutorialSteps)step;
	}

    public void setStep(TutorialSteps step)
    {
	    tutorialStep = step;
        Instance.changeState();
    }

	public void changeState()
	{
		// EMPTY has no branch, so it leaves the current state unchanged.
		if (tutorialStep == TutorialSteps.BUY_ROCKET)
		{
			ChangeState<TutorialStep01State>();
		}
		else if (tutorialStep == TutorialSteps.MERGE_ROCKET)
		{
			ChangeState<TutorialStep02State>();
		}
		else if (tutorialStep == TutorialSteps.LAUNCH_ROCKET)
		{
			ChangeState<TutorialStep03State>();
		}
		else if (tutorialStep == TutorialSteps.TAP_UPGRADE)
		{
			ChangeState<TutorialStep04State>();
		}
        else if (tutorialStep == TutorialSteps.BUY_LASER)
        {
            ChangeState<TutorialStep05State>();
        }
        else if (tutorialStep == TutorialSteps.LASER_STRIKE)
        {
            ChangeState<TutorialStep06State>();
        }
		else if (tutorialStep == TutorialSteps.END)
		{
			ChangeState<TutorialStepEnd>();			
		}
	}

	public void nextStep()
	{
        // Advances by enum value, e.g. TAP_UPGRADE goes to BUY_LASER.
        tutorialStep = tutorialStep + 1;
        Debug.Log("Tutorial step: " + tutorialStep);
		changeState();
        // The new step is saved after every advance.
        GameController.inst.Save();
	}
}
