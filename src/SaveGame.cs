/*
 * Serializable snapshot that GameController writes to PlayerPrefs as JSON and reads back in Load,
 * with its initializers as first-launch defaults. CellRocket holds a rocket level per cell and
 * LauncherCell a cell index per launcher, -1 for empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
[Serializable]
public class SaveGame {
	public double Coins = 10000;
	public long lastTimeSaved = DateTime.Now.ToBinary();
	public bool muted = false;
	public int currLevel = 0;
	public int cellsUnlocked = 10;
	public int launchersUnlocked = 6;
	public RocketData[] rocketData;
	public int Crystals = 6;
	public int[] CellRocket;
	public int[] LauncherCell;
	public int castleLevel;
	public int castlePhase;
	public double castleHP;
	public float launchTimeBoostTimer;
	public float dpsBoostTimer;

    public List<BoosterData> boostersData;

    public int tutorialStep;

    public bool disableRateMe;
    public bool needLevelRewarded;
    public bool enableAds = true;
    public long lastTimeShowRateMe = DateTime.Now.ToBinary();
}
