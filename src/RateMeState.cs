/*
 * State that saves the game on entry through the GameController singleton and otherwise only
 * passes calls to the base State.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using ByTheTale.StateMachine;
public class RateMeState : State {
    public GameController gameController {
        get {
            return (GameController)this.machine;
        }
    }

    public override void Enter() {
        base.Enter();

        GameController.inst.Save();
    }
    public override void Execute() {
        base.Execute();
    }
    public override void Exit() {
        base.Exit();
    }
}
