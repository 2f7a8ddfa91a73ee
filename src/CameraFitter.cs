using UnityEngine;

/// <summary>
/// Empty component; it has no effect.
/// </summary>
public class CameraFitter : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }
}
