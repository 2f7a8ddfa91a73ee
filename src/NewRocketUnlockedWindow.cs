/*
 * Dialog presenting the rocket for the current level. On enable it replaces the preview model,
 * name and damage using the rocket data indexed by Level. TakeNewRocket advances the tutorial on
 * early levels before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NewRocketUnlockedWindow : BaseDialog
{
    public Text nameLabel;
    public Transform modelContainer;
    public UIBar damageLabel;

    public override DialogManager.DIALOG_ID getID()
    {
        return DialogManager.DIALOG_ID.NewRocketDlg;
    }

    public void OnEnable()
    {
		ShowNewRocket();
	}

    public void ShowNewRocket()
    {
        // Only the first child is removed before the new model is added.
        if (modelContainer.childCount > 0)
        {
            Destroy(modelContainer.GetChild(0).gameObject);
        }

        nameLabel.text = GameController.inst.GetRocketManager().rocketData[GameController.inst.Level].name;
        GameObject model = Instantiate(GameController.inst.GetRocketManager().rocketData[GameController.inst.Level].model, modelContainer);
        // Only the first MeshRenderer found is moved to the UI layer.
        model.transform.GetComponentInChildren<MeshRenderer>().gameObject.layer = LayerMask.NameToLayer("UI");
        model.transform.localScale = Vector3.one;
        model.transform.localPosition = Vector3.zero;
        model.transform.rotation = Quaternion.Euler(new Vector3(15, 0, 0));

        damageLabel.SetValue(GameController.inst.GetRocketManager().rocketData[GameController.inst.Level].damage);
    }

    public void TakeNewRocket()
    {
        // Level 1 advances the tutorial; level 2 signals step four only while the tutorial is
        // unfinished.
        if(GameController.inst.Level == 1)
        {
            Tutorial.Instance.nextStep();
        }
        else if(GameController.inst.Level == 2 && !Tutorial.Instance.isEnd())
        {
            EventManager.TriggerEvent(GameEvent.TUTORIAL_STEP04_CAN_SHOW);
        }
        
        dismis();
    }
}
