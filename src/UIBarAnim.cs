/*
 * Bar label that animates changes. When value drops, the shown number counts down to it one unit
 * per frame. addValueView shows a temporary value capped at value and pulses the bar's scale.
 * updateView jumps straight to value.
 */
using UnityEngine;
using System.Collections;
public class UIBarAnim : UIBar {

    float m_currScale;
    float MAX_SCALE;
    bool anim = false;
    double oldValue;

    void Start()
    {
        label.text = prefix + value.ToShortenedString() + suffix;
        
        valueAnim = value;
        oldValue = value;
    }

    /// <summary>
    /// Only decreases animate. Example: a drop from 100 to 97.5 shows 99, then 98, then 97.5,
    /// because the last step is clamped to value.
    /// </summary>
    private void animateView(){
        if (oldValue > value) {
            oldValue--;
            if (oldValue < value){
                oldValue = value;
            }
            label.text = prefix + oldValue.ToShortenedString() + suffix;
        }
    }

    void Update(){
        animateView();
    }

    public void updateView() {
        label.text = prefix + value.ToShortenedString() + suffix;
        
        valueAnim = value;
        oldValue = value;
    }


    /// <summary>
    /// An amount of 0 first resyncs valueAnim to value. The result is capped at value: with value
    /// 50 and valueAnim 40, adding 15 gives 55, which shows as 50.
    /// </summary>
    public void addValueView(int amount){
        if(amount == 0)
        {
            valueAnim = value;
        }
        valueAnim += amount;
        if(valueAnim > value){
            valueAnim = value;
        }
        label.text = prefix + valueAnim.ToShortenedString() + suffix;
        if(anim == false) StartCoroutine( scaleAnim() );
    }

 

    /// <summary>
    /// The anim flag blocks overlapping pulses; the scale is reset to 1, not to the scale it had.
    /// </summary>
    IEnumerator scaleAnim() {
        anim = true;
        
        this.gameObject.transform.localScale = new Vector2(1.12f,1.12f);
        yield return new WaitForSeconds( 0.1f );
        this.gameObject.transform.localScale = new Vector2(1,1);
        

        anim = false;
        yield return null;
    }

    
}
