/*
 * Retargets the camera at each new castle by cloning its own virtual camera object and disabling
 * the original, and drops the look target when a castle is destroyed. Camera drag is switched on
 * with each new castle, except during one tutorial step, and off on destruction.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private CinemachineVirtualCamera cam;

    void Awake()
    {
        cam = GetComponent<CinemachineVirtualCamera>();
        EventManager.StartListening(GameEvent.NEW_CASTLE, OnNewCastle);
        EventManager.StartListening(GameEvent.CASTLE_MANAGER_INIT, OnNewCastle);
        EventManager.StartListening(GameEvent.CASTLE_DESTROYED, OnCastleDestroyed);
    }

    private void OnNewCastle()
    {
        // The copy listens for itself from its Awake and handles the next castle in turn; this one,
        // disabled below, stops listening.
        EventManager.StopListening(GameEvent.NEW_CASTLE, OnNewCastle);
        EventManager.StopListening(GameEvent.CASTLE_MANAGER_INIT, OnNewCastle);
        EventManager.StopListening(GameEvent.CASTLE_DESTROYED, OnCastleDestroyed);
        var newCam = Instantiate(gameObject);
        // Without this, the clone would sit at the scene root instead of beside the original.
        newCam.transform.parent = transform.parent;
        // Aims at the CameraTarget child of the castle the castle manager now holds.
        newCam.GetComponent<CinemachineVirtualCamera>().LookAt = GameController.inst.GetCastleManager().castle.transform.Find("CameraTarget");
        gameObject.SetActive(false);
        
        // During the buy-rocket tutorial step, the drag setting is left as it was.
        if (Tutorial.Instance.getStep() == Tutorial.TutorialSteps.BUY_ROCKET)
        {
            return;
        }

        GameController.inst.allowCameraDrag = true;
    }

    private void OnCastleDestroyed()
    {
        GameController.inst.allowCameraDrag = false;
        cam.LookAt                          = null;
    }
}
