/*
 * Play state of the GameController machine: entering enables camera drag, rocket drag, movement
 * and launching and shows the header, footer and building HP. Leaving disables all four and hides
 * that UI. Each tick checks for taps on the building through the laser strike.
 */
using ByTheTale.StateMachine;

public class GamePlayState : State {
    /// <summary>
    /// Casts the owning machine, so any machine other than GameController throws
    /// InvalidCastException.
    /// </summary>
    public GameController gameController {
        get {
            return (GameController)this.machine;
        }
    }

    public override void Enter() {
        base.Enter();
        gameController.allowCameraDrag = true;
        gameController.allowRocketDrag = true;
        gameController.allowMove       = true;
        gameController.allowLaunch     = true;
        UIController.inst.ShowHeader();
        UIController.inst.ShowFooter();
        UIController.inst.ShowBuildingHP();
    }
    public override void Execute() {
        base.Execute();
        gameController.laserStrike.CheckBuildingTap();
    }
    public override void Exit()
    {
        gameController.allowCameraDrag = false;
        gameController.allowRocketDrag = false;
        gameController.allowMove = false;
        gameController.allowLaunch = false;
        UIController.inst.HideHeader();
        UIController.inst.HideFooter();
        UIController.inst.HideBuildingHP();
        base.Exit();
    }
}
