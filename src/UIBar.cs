/*
 * Shows a number as a fill amount and as shortened text, recomputed every frame from the public
 * fields that SetValue and SetMaxValue set. When both booster anchors are assigned, the label
 * follows one of them, depending on whether the damage boost is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBar : MonoBehaviour
{
    public Image progressBar;
    public Text label;

    public double value;
    public double valueAnim;
    public double maxValue;

    public bool showMaxValue;

    public string prefix;
    public string suffix;
    

    public RectTransform posBoosterOn;
    public RectTransform posBoosterOff;
    
    void Start () {   
    }
    
    void Update () {
        if(posBoosterOn != null && posBoosterOff != null){
            var position = GameController.inst.DamageBoostEnabled ? posBoosterOn.transform.localPosition : posBoosterOff.transform.localPosition;
            label.transform.localPosition = new Vector2(position.x, position.y);
        }
        
        if(progressBar != null) {
            // Fill is value over maxValue: 250 of 1000 fills a quarter. Image keeps fillAmount
            // within 0..1.
            progressBar.fillAmount = (float)(value / maxValue);
        }
        if(label != null) {
            if(showMaxValue) {
                // Example with prefix "HP " and no suffix: 12500 of 50000 reads "HP 12.5k / 50k".
                label.text = prefix + value.ToShortenedString()
                                    + " / " + maxValue.ToShortenedString() + suffix;
            } else {
                label.text = prefix + value.ToShortenedString() + suffix;
            }
        }
    }

    public void SetValue(double newValue) {
        value = newValue;
    }
    
    public void SetMaxValue(double newMaxValue) {
        maxValue = newMaxValue;
    }
}
