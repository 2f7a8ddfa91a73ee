/*
 * Every frame writes the current multiplier of its booster type to a label: Laser as a shortened
 * number, other types as "+" then the value and the configured suffix.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterPanel : MonoBehaviour
{
    public BoostersType m_type;
    public string sufix;
    public Text m_label;

    void Start()
    {

    }

    void Update()
    {
        double ret = GameController.inst.GetBoosterManager().getBoosterMultiplier(m_type);
        if (m_type == BoostersType.Laser)
        {
            m_label.text = ret.ToShortenedString();
        }
        else
        {
            m_label.text = "+" + ret + sufix;
        }
    }
}
