/*
 * Measures reading time in DateTime ticks through one lazily created shared instance, which
 * releaseInstance drops. cptTime keeps a time per group of scenes, with currentCpt as the active
 * group. searchCurrentCpt updates it on scene changes, measuring from the start tick in
 * eBookSystem.st.
 */
using UnityEngine;
using System;

public class TimerUtils {
	
	private static TimerUtils timerUtils = null;
	
	private DateTime timeStamp;
	
	private long allTime;
	
	private long startTime;
	
	public Int64 AllTime{
		get {
			return allTime;
		}
		set {
			allTime = value;
		}
	}
	
	public DateTime TimeStamp {
		get {
			return timeStamp;
		}
		set {
			timeStamp = value;
		}
	}
	
	public long StartTime{
		get {
			return startTime;
		}
		set {
			startTime = value;
		}
	}
	
	
	private TimerUtils () {
		timeStamp = new DateTime(0x1, 0x1, 0x1);
	}
	
	public static TimerUtils getInstance ()
	{
		if (timerUtils == null) {
			timerUtils = new TimerUtils ();
		}
		
		return timerUtils;
	}
	
	public static void releaseInstance (){
		if (timerUtils != null) {
			timerUtils = null;
		}
	}
	
	public long[] cptTime = new long[4];
	public int currentCpt = 0;
	
	
	public DateTime ConvertTicks2Date (long tick)
	{
		// Integer division drops the sub-second ticks: 25,000,000 ticks add 2 seconds.
		return TimeZone.CurrentTimeZone.ToLocalTime (timeStamp).AddSeconds ((double)(tick / 10000000));
	}

	public double ConvertDate2Ticks (DateTime dt)	{
		return dt.Ticks;
	}

	public long pastTime () {
		if (startTime != 0) {
			return pastTime (startTime);
		}
		return pastTime (timeStamp.Ticks);
	}
	
	public long pastTime (long startTime) {
		long ticksNow = DateTime.UtcNow.Ticks;
		return ticksNow - startTime;
	}
	
	public string pastTime2String () {
		return pastTime2String (cptTime.Length);
	}
	
	public string pastTime2String (int cpt) {
		if (cpt >= cptTime.Length) {
			// A tick count read as a date shows only its time of day, so whole days drop out:
			// 90,000 seconds shows 1 h : 0 m : 0 s.
			DateTime tmp = new DateTime(allTime);
			return tmp.Hour + " h : " + tmp.Minute + " m : " + tmp.Second + " s";
		}
		DateTime temp = new DateTime(cptTime[cpt]);
		return temp.Hour + " h : " + temp.Minute + " m : " + temp.Second + " s";
	}
	
	public void searchCurrentCpt (string[][] storyScenes, string preScene, string nextScene) {
		
		for (int i =0 ; i < storyScenes.Length ; i ++) {
			for (int j =0 ; j < storyScenes[i].Length ; j++) {
				if (nextScene != string.Empty && nextScene == "Scene" + storyScenes[i][j]) {
					// Entering the second scene of a later group resets eBookSystem.st to now and
					// makes that group current; any other match sets the current group's time to
					// the ticks since eBookSystem.st.
					if (i > currentCpt
					    && j==1) {
						eBookSystem.st = DateTime.UtcNow.Ticks;
						cptTime[currentCpt] =  cptTime[currentCpt] + pastTime(eBookSystem.st);
						currentCpt = i ;
					}
					else{
						cptTime[currentCpt] = pastTime(eBookSystem.st)  ;
					}
					break;
				}
				if (preScene != string.Empty && preScene == "Scene" + storyScenes[i][j]) {
					// Going back to the first scene of an earlier group does the same in reverse.
					if (i < currentCpt
					    && j==0) {
						eBookSystem.st = DateTime.UtcNow.Ticks;
						cptTime[currentCpt] =  cptTime[currentCpt] + pastTime(eBookSystem.st);
						currentCpt = i ;
					} else {
						cptTime[currentCpt] =  pastTime(eBookSystem.st) ;
					}
					break;
				}
			}
		}
	}
}
