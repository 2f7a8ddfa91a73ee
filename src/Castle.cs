/*
 * Models a castle as phases destroyed in order, with only the current one active. Init restores a
 * saved position. Hit pays out and applies damage, carrying any overflow into the next phase, and
 * raises phase and impact events. The fall of the last phase opens the win dialog once.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Castle : MonoBehaviour
{
    public  CastlePhase[]     phases;

    public  int               currentPhase;
    public  Transform         cameraTarget;
    public  ParticleSystem    PSExplode;
    public  GameObject        monument;
    public  Color             color1;
    public  Color             color2;
    public  Color             emissionColor;
    public  bool              destroyed;
    public  GameObject        rocketTargets;

    [HideInInspector]
    public  CastlePhase       phase;

    
    void Start()
    {
        
    }

    public void Init( int phaseNumber, double HP)
    {
        currentPhase = phaseNumber;
        for (int i = 0; i < phases.Length; i++)
        {
            if (phases[i].gameObject.activeInHierarchy)
            {
                phases[i].gameObject.SetActive(false);
            }

            // Later phases start full and earlier ones empty, so GetHP sums to the saved remaining
            // total.
            if (i > currentPhase)
            {
                phases[i].HP = phases[i].maxHP;
            }
            if (i < currentPhase)
            {
                phases[i].HP = 0;
            }
        }
        
        SetPhase(currentPhase);
        // SetPhase refills the phase, so the saved HP must be applied after it.
        phase.HP = HP;
    }

    public void SetPhase(int n)
    {
        if (phase)
        {
            phase.gameObject.SetActive(false);
        }

        phase       = phases[n];
        phase.transform.localPosition = Vector3.zero;
        phase.gameObject.SetActive(true);
        phase.HP    = phase.maxHP;
        currentPhase = n;
    }

    public void Hit(double dmg)
    {

        
        // The reward is capped at the HP left, so overkill pays nothing extra.
        GameController.inst.PayReward(System.Math.Min(GetHP(), dmg));
        do
        {
            phase.HP -= dmg;
            // Overflow carries on: a phase with 30 HP hit for 100 ends at -70, so dmg becomes 70
            // for the next phase. A phase that keeps HP makes dmg negative, which ends the loop.
            dmg      =  -phase.HP;
            
            TapticEngine.TriggerLight();

            if (phase.HP <= 0)
            {
                phase.HP = 0;
                transform.DOShakePosition(2,2,20);
                PSExplode.Play();
                AudioManager.inst.Play("BigExplosion");
                TapticEngine.TriggerHeavy();
                if (currentPhase < phases.Length-1)
                {
                    SetPhase(currentPhase + 1);
                    EventManager.TriggerEvent(GameEvent.CASTLE_NEW_PHASE);
                }
                else
                {
                    if (!destroyed)
                    {
                        GameController.inst.GetCastleManager().showWinDialog();
                        destroyed = true;
                    }
                    // After the last phase falls, any leftover damage is dropped.
                    break;
                }
            }
        } while (dmg > 0);

        EventManager.TriggerEvent(GameEvent.ROCKET_IMPACT);
        EventManager.TriggerEvent(GameEvent.CASTLE_IMPACT);

    }

    public double GetHP()
    {
        return phases.Select(item => item.HP).Sum();
    }
    
    public double GetMaxHP()
    {
        return phases.Select(item => item.maxHP).Sum();
    }


    // Update is called once per frame
    void Update()
    {
        
    }
}
