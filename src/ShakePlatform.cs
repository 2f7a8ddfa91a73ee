/*
 * Loops a 6 s bob with no end: the platform rises 0.25 over 3 s while its rotation shakes, then
 * returns to its start height over 3 s with another shake.
 */
using UnityEngine;

using DG.Tweening;

public class ShakePlatform : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var sequence = DOTween.Sequence();
        sequence.Append(transform.DOMoveY(transform.position.y + 0.25f, 3f).SetEase(Ease.InOutSine));
        sequence.Join(transform.DOShakeRotation(3f, 0.45f, 1, 5f, false));
        // The target uses the y read when Start runs, so each loop returns to the original height.
        sequence.Append(transform.DOMoveY(transform.position.y, 3f).SetEase(Ease.InOutSine));
        sequence.Join(transform.DOShakeRotation(3f, 0.45f, 1, 5f, false));
        sequence.SetLoops(-1);
        sequence.Play();
    }
}
