/*
 * Draws a solid editor gizmo sphere, in the chosen color and radius, at this object's position.
 */
using UnityEngine;

public class RocketTarget : MonoBehaviour {
	public Color GizmosColor = Color.white;
    public float GizmosRadius = 10f;

    public void OnDrawGizmos() {
        Gizmos.color = GizmosColor;
        Gizmos.DrawSphere(transform.position, GizmosRadius);
    }
}
