/*
 * Floating damage text: it keeps a world position moved by a constant velocity each physics step
 * and places itself at that point's screen projection, starting when enabled.
 */
using UnityEngine;
using TMPro;

public class DamagePopUp : MonoBehaviour
{
    public Vector3 pos;
    public Vector3 velocity;

    public TextMeshProUGUI label;

    private void OnEnable()
    {
        transform.position = Camera.main.WorldToScreenPoint(pos);
    }

    private void FixedUpdate()
    {
        pos += velocity * Time.fixedDeltaTime;
        transform.position = Camera.main.WorldToScreenPoint(pos);
    }
}
