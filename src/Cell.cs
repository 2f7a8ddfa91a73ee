/*
 * A merge-grid slot holding one rocket that the player drags with the mouse. While dragging, it
 * follows a raycast onto planeLayer and picks the nearest other active cell or launcher in screen
 * space. On release it swaps places with an empty or different-level cell, merges an equal level
 * into the next level on the target, or links to an empty launcher. Linking goes through the
 * LinkedLauncher setter, which raises the capsule and hands the rocket to the launcher, and
 * setting it to null returns the rocket. Merge-streak timing is static, so all cells share it.
 */
using UnityEngine;
using DG.Tweening;

public class Cell : MonoBehaviour
{
    public RocketData rocketData;
    GameController gc;

    GameObject model;
    Vector3 distance;

    bool dragging = false;
    GameObject target;
    Vector3 startPos;
    bool empty = false;

    public ParticleSystem PSMerge;
    public ParticleSystem PSEmpty;

    public bool Empty
    {
        get
        {
            // True when there is no rocket data or the data has no model.
            return rocketData == null || rocketData.model == null;
        }
    }

    Launcher linkedLauncher;

    public Launcher LinkedLauncher
    {
        get { return linkedLauncher; }
        set {
            // Return runs before linkedLauncher is cleared because it calls
            // LinkedLauncher.ReturnTo.
            if (value == null)
            {
                Return();
            }
            else
            {
                PutToLauncher(value);
            }            
            linkedLauncher = value; 
        }
    }

    public GameObject capsule;

    void Start()
    {
        gc = FindObjectOfType<GameController>();
    }

    public LayerMask planeLayer;


    void OnMouseDown()
    {
        if (!GameController.inst.allowRocketDrag || Empty)
            return;
        // Offset between the pointer projected at the cell's screen depth and the cell itself, so
        // the cell keeps its grip point instead of jumping to the pointer.
        distance = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,
        Camera.main.WorldToScreenPoint(transform.position).z)) - transform.position;

        startPos = transform.position;

        // Pressing a cell that is linked to a launcher unlinks it instead of starting a drag.
        if (LinkedLauncher)
            LinkedLauncher = null;
        else
            dragging = true;
        
        AudioManager.inst.Play("Click");
    }

    void OnMouseDrag()
    {
        if (!GameController.inst.allowRocketDrag)
            return;
        
        if (LinkedLauncher || !dragging)
            return;
        
        transform.position = PlaneCast() - distance;
        target = null;

        // Within 1.2 units of the start no target is chosen and an earlier one is dropped, which
        // keeps a tap, or a drag brought back to its start, from counting as a drop.
        if (Vector3.Distance(transform.position, startPos) < 1.2f)
            return;

        // The starting threshold is the screen distance between the first two cells, so a target
        // must be nearer the pointer than one cell spacing; at least two cells are needed.
        float closestDist = Vector3.Distance(Camera.main.WorldToScreenPoint(gc.cells[0].transform.position), Camera.main.WorldToScreenPoint(gc.cells[1].transform.position));
        float dist;
        for (int i = 0; i < gc.cells.Length; ++i)
        {
            if (gc.cells[i].gameObject.activeInHierarchy)
            {
                dist = Vector3.Distance(Camera.main.WorldToScreenPoint(gc.cells[i].transform.position), Input.mousePosition);
                if (gc.cells[i].cell != this && dist < closestDist)
                {
                    target = gc.cells[i].cell.gameObject;
                    closestDist = dist;
                }
            }
        }

        // Launchers share the running closestDist, so a launcher wins only if it is nearer than
        // the best cell; pointers within 5 px of a launcher skip it.
        for (int i = 0; i < gc.launchers.Length; ++i)
        {
            if (gc.launchers[i].gameObject.activeInHierarchy)
            {
                dist = Vector3.Distance(Camera.main.WorldToScreenPoint(gc.launchers[i].transform.position), Input.mousePosition);
                if (dist < closestDist && dist > 5.0f)
                {
                    target = gc.launchers[i].gameObject;
                    closestDist = dist;
                }
            }
        }

    }
    
    void OnMouseUp()
    {
        if (LinkedLauncher || !dragging)
            return;
        dragging = false;
        // Dropping on nothing, or on a cell linked to a launcher, tweens back to the start.
        if (target == null || (target.GetComponent<Cell>() != null && target.GetComponent<Cell>().LinkedLauncher != null))
        {
            transform.DOMove(startPos, 0.25f).SetEase(Ease.OutBack);
            return;
        }
        else if (target.GetComponent<Cell>() != null)
        {
            Cell targetCell = target.GetComponent<Cell>();
            RocketData lastCellData = targetCell.rocketData;
            if (targetCell.Empty || lastCellData.level != rocketData.level)
            {
                if (!GameController.inst.allowMove)
                {
                    transform.DOLocalMove(Vector3.zero, 0.25f).SetEase(Ease.OutBack);
                    return;
                }
                
                // Both CellPlace parents get unit scale, then their cell references and the two
                // transforms' parents are exchanged so each cell settles at local zero in the
                // other's slot.
                transform.parent.localScale = Vector3.one;
                target.transform.parent.localScale = Vector3.one;
                
                Cell c = transform.parent.GetComponent<CellPlace>().cell;
                transform.parent.GetComponent<CellPlace>().cell = target.transform.parent.GetComponent<CellPlace>().cell;
                target.transform.parent.GetComponent<CellPlace>().cell = c;
                transform.DOLocalMove(Vector3.zero, 0.25f).SetEase(Ease.OutBack);
                target.transform.DOLocalMove(Vector3.zero, 0.25f).SetEase(Ease.OutBack);
                Transform parent = transform.parent;
                transform.parent = target.transform.parent;
                target.transform.parent = parent;

                // The PSEmpty references are exchanged too, so each cell drives the particle
                // system its partner used before.
                var ps = PSEmpty;
                PSEmpty = targetCell.PSEmpty;
                targetCell.PSEmpty = ps;
                
                AudioManager.inst.Play("Release");
            }
            else if (lastCellData.level == rocketData.level)
            {
                // Merges only if a next level exists: with 10 rocket entries, two level-9 rockets
                // just return to the start.
                if (rocketData.level + 1 < GameController.inst.GetRocketManager().rocketData.Length)
                {
                    targetCell.Clear();
                    targetCell.PlaceRocket(rocketData.level + 1);
                    transform.DOMove(startPos, 0.25f).SetEase(Ease.OutBack);
                    Clear();
                    rocketData = null;
                    PSMerge.transform.parent = targetCell.transform;
                    PSMerge.transform.localPosition =  new Vector3(0.00f, 1.00f, 0.25f) ;
                    PSMerge.Play();
                    // Merges less than 2.5 s apart grow the streak; pitch is 1 + 0.1 × streak
                    // capped at 2, so streak 3 plays at 1.3 and streak 10 or more at 2.
                    if( Time.realtimeSinceStartup - lastMergeTime < 2.5f )
                        mergeStreak++;
                    else
                        mergeStreak = 0;  
                    lastMergeTime = Time.realtimeSinceStartup;
                    AudioManager.inst.Play("Merge", Mathf.Min(1.0f + mergeStreak * 0.1f, 2));
                    TapticEngine.TriggerMedium();
                    
                    EventManager.TriggerEvent( GameEvent.ROCKET_MERGE );
                    
                }
                else
                {
                    transform.DOMove(startPos, 0.25f).SetEase(Ease.OutBack);
                }            
            }
            // Saves after every drop onto a cell, including a refused merge.
            gc.Save();
        }
        
        if ( target.GetComponent<Launcher>() != null)
        {
            if (!GameController.inst.allowLaunch)
            {
                transform.DOMove(startPos, 0.25f).SetEase(Ease.OutBack);
                return;
            }
            
            Debug.Log("Put to Launcher!");
            Launcher launcher = target.GetComponent<Launcher>();
            if (launcher.IsEmpty())
            {
                // Assigning the property runs PutToLauncher on this launcher.
                LinkedLauncher = launcher;
                transform.position = startPos;
            }
            else
            {
                transform.DOMove(startPos, 0.25f).SetEase(Ease.OutBack);
            }
        }
        target = null;
    }

    /// <summary>
    /// Static, so the streak continues across merges made from any cell.
    /// </summary>
    static float lastMergeTime = 0;
    static float mergeStreak = 0.00f;


    /// <summary>
    /// An index past the last rocket entry does nothing. Otherwise it destroys the models under
    /// "Rocket", instantiates the new body there and raises GameController.Level to the highest
    /// level placed.
    /// </summary>
    public void PlaceRocket(int index)
    {
        if (index < (GameController.inst.GetRocketManager().rocketData.Length))
        {
		    Transform rocketPosition = transform.Find("Rocket");
            foreach(Transform child in rocketPosition)
            {
                Destroy(child.gameObject);
            }
            rocketData = GameController.inst.GetRocketManager().rocketData[index];
            model = Instantiate(rocketData.model.GetComponent<Rocket>().body, rocketPosition.position, rocketPosition.rotation, rocketPosition);
            if (rocketData.level > GameController.inst.Level)
                GameController.inst.Level = rocketData.level;
            EventManager.TriggerEvent( GameEvent.NEW_ROCKET_PLACED );
            TapticEngine.TriggerLight();
        }
    }

    public void Clear()
    {
        // Destroys the first child of the first child, which is expected to be the rocket model;
        // Destroy takes effect at the end of the frame.
        Destroy(transform.GetChild(0).GetChild(0).gameObject);
    }

    public void PutToLauncher(Launcher launcher)
    {
        capsule.SetActive(true);
        // A zero-length tween snaps the capsule to -0.5 before it rises to 0 over 0.5 s.
        capsule.transform.DOLocalMoveY(-0.5f, 0.0f);
        capsule.transform.DOLocalMoveY(0.0f, 0.5f).SetEase(Ease.OutBack);
        PSEmpty.Stop();
        launcher.PlaceRocket(rocketData);
        launcher.Activate(0.1f);
        TapticEngine.TriggerMedium();
    }

    void Return()
    {
        // The capsule is hidden only after it finishes sinking.
        capsule.transform.DOLocalMoveY(-0.5f, 0.5f).SetEase(Ease.InBack).onComplete = delegate () { capsule.SetActive(false); };
        PSEmpty.Play();
        LinkedLauncher.ReturnTo(this);
    }

    private void OnTriggerEnter(Collider other)
    {

    }

    void OnTriggerStay(Collider other)
    {
    }
    void OnTriggerExit(Collider other)
    {
    }

    public Cell()
    {
    }
    Vector3 PlaneCast()
    {
        RaycastHit hit;

        // Hits only planeLayer within 100 units; on a miss it returns the cell's current position.
        if( Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100, planeLayer) )
        {
            return hit.point;
        }
        
        return transform.position;
        
    }
    
    /// <summary>
    /// Performs the same merge as an equal-level drop in OnMouseUp, without the level check or the
    /// tween back, and saves afterwards.
    /// </summary>
    public void Merge(Cell targetCell )
    {
        targetCell.Clear();
        targetCell.PlaceRocket(rocketData.level + 1);
        Clear();
        rocketData = null;
        PSMerge.transform.parent = targetCell.transform;
        PSMerge.transform.localPosition =  new Vector3(0.00f, 1.00f, 0.25f) ;
        PSMerge.Play();
        if( Time.realtimeSinceStartup - lastMergeTime < 2.5f )
            mergeStreak++;
        else
            mergeStreak = 0;  
        lastMergeTime = Time.realtimeSinceStartup;
        AudioManager.inst.Play("Merge", Mathf.Min(1.0f + mergeStreak * 0.1f, 2));
        TapticEngine.TriggerMedium();
        
        EventManager.TriggerEvent( GameEvent.ROCKET_MERGE );
        gc.Save();
        
    }
    
}
