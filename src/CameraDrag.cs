/*
 * Moves the active Cinemachine virtual camera along its tracked dolly path with a vertical drag,
 * while GameController allows it. A press that lands on planeLayer blocks that drag. The dolly is
 * looked up again at each press, and release snaps the camera back to the path start.
 */
using Cinemachine;
using UnityEngine;

public class CameraDrag : MonoBehaviour
{
    private Vector2                startMousePos;
    private CinemachineTrackedDolly dolly;
    private float                  startDollyPos;
    private CinemachineBrain       brain;
    public LayerMask planeLayer;

    private bool canDrag;
    // Use this for initialization
    void Start()
    {
        brain = Camera.main.GetComponent<CinemachineBrain>();
        GetCurrentDolly();
    }

    void OnMouseDown()
    {
        if (!GameController.inst.allowCameraDrag)
        {
            return;
        }
        canDrag = checkCanDrag();
        GetCurrentDolly();
        startMousePos = Input.mousePosition;
        startDollyPos = dolly.m_PathPosition;
    }

    void OnMouseDrag()
    {
        if (!GameController.inst.allowCameraDrag)
        {
            return;
        }
        if (canDrag)
        {
             // A full screen-height drag covers twice the path length. With MaxPos 10 and a start
             // at 0, dragging down half the screen gives 10, and dragging up half the screen gives
             // -10, which is clamped to 0.
             dolly.m_PathPosition = Mathf.Clamp(
                startDollyPos - (Input.mousePosition.y - startMousePos.y) / Screen.height * dolly.m_Path.MaxPos * 2f,
                0, dolly.m_Path.MaxPos);
        }
       
    }

    bool checkCanDrag()
    {
        RaycastHit hit;

        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit, 100, planeLayer))
        {
            return false;
        }

        return true;
    }

    void OnMouseUp()
    {
        dolly.m_PathPosition = 0;
    }

    void GetCurrentDolly()
    {
        dolly = brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent<CinemachineTrackedDolly>();
    }
}
