/*
 * Loads castle levels as additive scenes named "Level" plus an index and swaps the active Castle
 * between them, cycling indexes 0 to 7. Init reads the saved level index, and when that scene
 * finishes loading, InitialLevelLoaded restores the saved phase and HP. NextCastle loads the
 * following scene; its completion handler installs the new castle and calls
 * TransitionToNextCastle, which rotates the environment and then destroys and unloads the old
 * level. prevCastle and prevBuildingIndex carry the outgoing level across the asynchronous load
 * and the tween callback.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class CastleManager : MonoBehaviour
{
    [HideInInspector]
    public Castle castle;
    
    /// <summary>
    /// True while the environment rotation tween runs; set in TransitionToNextCastle and cleared in
    /// that tween's completion callback.
    /// </summary>
    [HideInInspector]
    public bool changing = false;
    /// <summary>
    /// Parent for each loaded level's "CylinderBase" root, so rotating it moves every loaded castle
    /// together.
    /// </summary>
    public Transform enviro;

    public int buildingIndex = 0;
    /// <summary>
    /// Outgoing castle and its index, kept until the transition tween completes so its root can be
    /// destroyed and its scene unloaded.
    /// </summary>
    Castle prevCastle = null;
    int prevBuildingIndex = 0;

    void Update() {}
    public void Init(){
        buildingIndex = GameController.inst.loadedData.castleLevel;
        // The load is asynchronous, so castle stays unset until InitialLevelLoaded runs on
        // completion.
        LoadLevel(buildingIndex, InitialLevelLoaded);
    }
    public void showWinDialog() {
        Debug.Log("showWinDialog");
        GameController.inst.ClearLaunchers();
        UIController.inst.HideBuildingHP();
        GameController.inst.ShowInAppPurchaseResult( InAppPurchaseResult.LEVEL_COMPLETE_REWARD );
    }
    public void NextCastle()
    {
        prevBuildingIndex = buildingIndex;
        // Wraps after 7: index 7 goes to 0, so scenes Level0 through Level7 are expected.
        if(buildingIndex < 7)
            buildingIndex++;
        else
            buildingIndex = 0;    
        
        // NextLevelLoaded does the swap later; ClearLaunchers runs at once, before the new scene
        // is ready.
        LoadLevel(buildingIndex, NextLevelLoaded);
        GameController.inst.ClearLaunchers();
    }
    public void TransitionToNextCastle()
    {
        Debug.Log("TRANSITION STARTED");
        
        EventManager.TriggerEvent(GameEvent.CASTLE_IMPACT);
        EventManager.TriggerEvent(GameEvent.CASTLE_DESTROYED);
        
        castle.gameObject.SetActive(true);
        changing = true;
        // After a 1 s delay, turns enviro by -90° about X over 5 s; the new base was given a 90° X
        // rotation in NextLevelLoaded before it was parented here.
        enviro.transform.DOBlendableLocalRotateBy( new Vector3(-90, 0, 0), 5.00f, RotateMode.Fast).SetEase(Ease.InOutExpo).SetDelay(1.00f).onComplete = delegate {
            
            EventManager.TriggerEvent(GameEvent.NEW_CASTLE);
            changing = false;
            
            // The castle's parent is the CylinderBase root reparented under enviro, so it is
            // destroyed before its now-empty source scene is unloaded.
            Destroy(prevCastle.transform.parent.gameObject, 0.00f);
            SceneManager.UnloadSceneAsync("Level" + prevBuildingIndex.ToString());
        
            UIController.inst.ShowBuildingHP();
            
        };
        
        // The old castle's monument pops up: reset to zero position and scale, then moved to world
        // Y 45 while scaling to 1, all with a bounce ease.
        Transform    monument        = this.prevCastle.monument.transform;
        monument.gameObject.SetActive(true);        
        Sequence     s               = DOTween.Sequence();
        float        duration        = 0.50f;
        
        monument.localPosition   = Vector3.zero;
        monument.localScale      = Vector3.zero;
        s.Append(monument.DOMoveY(45.00f, duration).SetEase(Ease.OutBounce));
        // Inside the sequence this delay only holds back the X scale by 0.3 s; Y and Z start at
        // once.
        s.Join(monument.DOScaleX(1.00f, duration).SetEase(Ease.OutBounce).SetDelay(0.3f));
        s.Join(monument.DOScaleZ(1.00f, duration).SetEase(Ease.OutBounce));
        s.Join(monument.DOScaleY(1.00f, duration).SetEase(Ease.OutBounce));
    }
    public void LoadLevel(int level, Action<AsyncOperation> action)
    {
        Debug.Log("LOADING LEVEL");
        SceneManager.LoadSceneAsync("Level" + level.ToString(), LoadSceneMode.Additive).completed += action;
    }
    public void InitialLevelLoaded(AsyncOperation operation)
    {
        Scene scene = SceneManager.GetSceneByName("Level" + buildingIndex.ToString());
		
		// Find returns null when no root object is named "CylinderBase", and the next line then
		// throws.
		GameObject startC = new List<GameObject>(scene.GetRootGameObjects()).Find(item => ( item.name == "CylinderBase" ));
		startC.transform.parent = enviro.transform;
        prevCastle = castle;
        castle =  startC.transform.Find("Building").GetComponent<Castle>();
        SaveGame c = GameController.inst.loadedData;
        // A saved HP of zero or less counts as no saved value: castleHP 0 starts at
        // phases[0].maxHP.
        castle.Init( c.castlePhase, c.castleHP > 0 ? c.castleHP : castle.phases[0].maxHP );
        EventManager.TriggerEvent(GameEvent.CASTLE_MANAGER_INIT);
    }
    public void NextLevelLoaded(AsyncOperation operation)
    {
        Scene scene = SceneManager.GetSceneByName("Level" + buildingIndex.ToString());
		
		GameObject c = new List<GameObject>(scene.GetRootGameObjects()).Find(item => ( item.name == "CylinderBase" ));
        
		// Set while the base is still a scene root, so this is its world rotation; assigning the
		// parent below keeps that world pose.
		c.transform.localRotation = Quaternion.Euler( 90f, 0.00f, 0.00f );
        
		c.transform.parent = enviro.transform;
        prevCastle = castle;
        Transform building = c.transform.Find("Building");
        castle =  building.GetComponent<Castle>();
        // A newly reached castle always starts at phase 0 with full first-phase HP.
        castle.Init( 0, castle.phases[0].maxHP );
        
        TransitionToNextCastle();
    }
    
}
