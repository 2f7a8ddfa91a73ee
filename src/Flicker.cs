/*
 * Tweens the SpriteRenderer colour to targetColor over time seconds and back, looping forever with
 * a sine ease that starts in Start.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(SpriteRenderer))]
public class Flicker : MonoBehaviour
{
    SpriteRenderer sr;
    public Color targetColor;
    public float time;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.DOColor(targetColor, time).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }
    void Update()
    {
    }
}
