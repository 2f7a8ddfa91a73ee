/*
 * Scales the field of view of the main camera and the active Cinemachine virtual camera by 0.5625
 * / aspect at start, widening it on screens narrower than 9:16.
 */
using UnityEngine;
using Cinemachine;

public class FOVFixer : MonoBehaviour
{
    void Start()
    {

        float baseAspect = 0.5625f;
        Camera cam = Camera.main;
        float BaseFOV = cam.fieldOfView;
        float EditorAspect = (cam.aspect) * (BaseFOV);
        // BaseFOV cancels, leaving 0.5625 / aspect: aspect 0.5 gives 1.125, turning FOV 60 into
        // 67.5.
        float EditorCorrection = (baseAspect * BaseFOV) / EditorAspect;
        cam.fieldOfView = (cam.fieldOfView) * EditorCorrection;
        var camera = GetComponent<CinemachineBrain>().ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>();
        // The virtual camera's FOV is scaled by the same factor and kept at 70 or more.
        camera.m_Lens.FieldOfView = Mathf.Clamp(camera.m_Lens.FieldOfView * EditorCorrection, 70, float.MaxValue);

    }
}
