/*
 * Reward popup for a purchase or a level-complete bonus. On enable it reads "productID" from the
 * dialog parameters, fills the title, icon and label, and sets a one-shot flag. The next Update
 * starts twenty staggered coroutines, each flying a crystal sprite from m_startPos to m_target and
 * adding its share to the crystal bar. A shared counter closes the popup while flights are still
 * landing. OnClose clears leftovers, refreshes the bar and advances the castle for a level reward
 * before leaving through DialogManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class InAppPurchaseResult : BaseDialog {

    /// <summary>
    /// Product id meaning the level-complete bonus rather than a purchase.
    /// </summary>
    public static string LEVEL_COMPLETE_REWARD = "level_complete_reward";

    public Text title;
	public Image rewardIcon;
    public GameObject m_target;
    public GameObject m_startPos;
    public Transform m_parent;
    public List<Sprite> crystalFly;
    public GameObject pref;
    public UIBarAnim m_crystalBar;
    public Text m_crystalsLabel;
    public Sprite m_defaultIcon;

    private static float HALF_PI=  Mathf.PI/2;

    private bool needAnim;
    private int m_animCount;
    private int amount;
    private string productID="";

    public override DialogManager.DIALOG_ID getID()
    {
        return DialogManager.DIALOG_ID.InAppPurchaseResult;
    }

    void OnEnable()
    {
        // Sprites left from an earlier showing are destroyed before new ones are spawned.
        foreach(Transform child in m_parent.transform)
        {
            Destroy(child.gameObject);
        }

        Animator animator = GetComponent<Animator>();
        if(animator!=null)
            animator.SetBool("open", true);

        productID = "";
        // A missing key leaves productID null, which takes the purchase branch.
        m_params.getParam("productID", out productID);
        if (productID == LEVEL_COMPLETE_REWARD)
        {
            rewardIcon.sprite = m_defaultIcon;
            amount = 5;
            // Only this branch adds crystals here; for purchases, amount feeds just the label and
            // the bar animation.
            GameController.inst.Crystals += 5;
            title.text = "Level complete !";
        }
        else
        {
            InAppData data = GameController.inst.GetInAppManager().getInAppData(productID);
            rewardIcon.sprite = data.icon;
            amount = data.amount;
            title.text = "CONGRATULATIONS!";
        }

        // With nothing to show, no sprites fly and Update closes the popup after three seconds
        // instead.
        if (amount == 0)
        {
            m_crystalsLabel.gameObject.SetActive(false);            
        }else
        {
            m_crystalsLabel.text = "You got " + amount + " crystals!";
            m_crystalsLabel.gameObject.SetActive(true);
        }        

        needAnim = true;
        m_animCount = 0;
    }

	void Update () 
	{
        if (needAnim)
        {            
            needAnim = false;

            if (amount > 0)
            {
                float waitAnim = 1;
                // Integer division with a floor of one: any amount under 20 gives 1 per sprite;
                // amount 100 gives 5 each.
                for(int i=0;i<20;++i)
                {
                    int perStep = amount / 20;
                    if (perStep < 1)
                    {
                        perStep = 1;
                    }

                    // Flights start at 1.0 s and 0.1 s apart, so the last of the twenty leaves at
                    // 2.9 s; each takes 1.25 s at speed 0.8. The bar gets 20 × perStep in all: 100
                    // for amount 100, 20 for amount 30.
                    StartCoroutine(animateUIObject(0, 1, waitAnim+i*0.1f, 0.8f, perStep));
                }
            }else
            {
                StartCoroutine(WaitAndDo(3.0f, ()=> {
                    Animator animator = GetComponent<Animator>();
                    if (animator != null)
                        animator.SetBool("open", false);
                }));
            }            
        }
    }

    

    IEnumerator WaitAndDo(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    public IEnumerator animateUIObject(float startAlpha, float endAlpha, float wait, float speed, int perStep)
    {
        // Counted before the delay, so all twenty are counted in the frame they start.
        m_animCount++;
        yield return new WaitForSeconds(wait);

        Vector3 endPosition = m_target.GetComponent<RectTransform>().transform.position;

        GameObject tempObject = Instantiate(pref);
        
        // Random.Range with ints excludes the top value, so one of the first three sprites is
        // used.
        tempObject.GetComponent<SpriteRenderer>().sprite = crystalFly[Random.Range(0, 3)];
        tempObject.transform.parent = m_parent;
        if (Screen.width > Screen.height)
        {
            tempObject.transform.localScale = new Vector2(0.8f, 0.8f);
        }
        else
        {
            tempObject.transform.localScale = new Vector2(0.5f, 0.5f);
        }

        Vector3 startPosition = m_startPos.GetComponent<RectTransform>().transform.position;
        startPosition.x += Random.Range(-0.8f, 0.8f);

        AnimationCurve curveX = new AnimationCurve(new Keyframe(0.0f, startPosition.x), new Keyframe(1.0f, endPosition.x));
        AnimationCurve curveY = new AnimationCurve(new Keyframe(0.0f, startPosition.y), new Keyframe(1.0f, endPosition.y));
        AnimationCurve curveZ = new AnimationCurve(new Keyframe(0.0f, startPosition.z), new Keyframe(1.0f, endPosition.z));

        AnimationCurve curveS = new AnimationCurve(new Keyframe(0.0f, 1.0f), new Keyframe(1.0f, 0.3f));

        // Alpha reaches its end value by 0.3 of the eased progress and holds there, since the
        // curve clamps past its last key.
        AnimationCurve alpha = new AnimationCurve(new Keyframe(0.0f, startAlpha), new Keyframe(0.3f, endAlpha));

        float startTime = Time.time;

        float distCovered = 0;
        while (distCovered < 1.0f)
        {
            // Raw progress reaches 1 after 1/speed seconds; the eased value reaches 1 at the same
            // moment, ending the loop.
            distCovered = (Time.time - startTime) * speed;
            distCovered = timeModifierFunc(distCovered);

            float newX = curveX.Evaluate(distCovered);
            float newY = curveY.Evaluate(distCovered);
            float newZ = curveZ.Evaluate(distCovered);

            float spriteAlpha = alpha.Evaluate(distCovered);

            float scale = curveS.Evaluate(distCovered);

            Vector3 newPosition = new Vector3(newX, newY, newZ);

            tempObject.GetComponent<Transform>().position = newPosition;
            tempObject.GetComponent<Transform>().localScale = new Vector3(scale, scale, scale);

            Color c = tempObject.GetComponent<SpriteRenderer>().color;
            c.a = spriteAlpha;
            tempObject.GetComponent<SpriteRenderer>().color = c;

            yield return null;
        }
        Destroy(tempObject);

        if (m_crystalBar != null)
        {
            m_crystalBar.addValueView(perStep);
        }

        m_animCount--;
        // With twenty flights counted, the popup closes when the fifteenth lands, while the other
        // five are still in flight.
        if (m_animCount == 5)
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null)
                animator.SetBool("open", false);
        }
    }

    /// <summary>
    /// Ease-in curve: 0 gives 0, 0.5 gives about 0.29, and 1 gives 1.
    /// </summary>
    public float timeModifierFunc(float t)
    {
        return (1 - Mathf.Cos(t * HALF_PI));
    }

    public void OnClose()
    {
        foreach (Transform child in m_parent.transform)
        {
            Destroy(child.gameObject);
        }

        m_crystalBar.updateView();

        if (productID == LEVEL_COMPLETE_REWARD)
        {
            GameController.inst.GetCastleManager().NextCastle();
        }

        dismis();
    }

    public void OnCloseEvent()
    {
        OnClose();
    }
}
