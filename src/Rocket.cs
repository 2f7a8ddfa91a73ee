using UnityEngine;

/// <summary>
/// The rocket prefab's component; body is its visible part, inactive while the rocket waits in a
/// RocketPool.
/// </summary>
public class Rocket : MonoBehaviour
{
    public GameObject body;
}
