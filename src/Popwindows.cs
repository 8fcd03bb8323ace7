/*
 * Runs one gameplay level's HUD and its end states. It counts down a timer, watches the mistake
 * count and the speed of the active car, and shows the success, fail or pause panel after a fade
 * clip. Start picks the car index from the level arguments, or from the stored selected car when
 * the argument is 7 or more, and players[argu] is then used for every control, freeze and speed
 * check. LevelFail and LevelUp both disable car control and hide RccCanvas, and they set gameEnd,
 * which stops the timer; LevelUp also adds the level score to the PlayerPrefs total. next marks
 * the level completed and, two seconds later, continues through MadLevelManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Popwindows : MonoBehaviour 
{

	public static Popwindows instance;
	public GameObject success;
	public GameObject fail;
	public GameObject pause;
	/// <summary>
	/// Set by next and MarkLevelCompleted; WaitForAnimation reads it to choose between the next
	/// level and the level select screen.
	/// </summary>
	bool completed = false;

	public Text Cash;
	public Text hint;

	public Text timerTxt;
	[HideInInspector]
	public bool failLevel;

	[HideInInspector]
	public bool level_up;

	[HideInInspector]
	public bool level_Start;

	[HideInInspector]
	public bool Crash;

	/// <summary>
	/// While true, Update does not run the timer. Failure, success and pause set it, and resume
	/// clears it.
	/// </summary>
	public bool gameEnd;

	public Text failScore;
	public Text PauseScore;
	public Text TotalScore;

	public Button pausebtn;

	/// <summary>
	/// Seconds remaining; 250 displays as 04:10.
	/// </summary>
	public float myTimer = 250.0f;

	public GameObject[] players;
	public GameObject RccCanvas;

	public AnimationClip clip;
	public GameObject fadeIn;

	/// <summary>
	/// Update fails the level when this equals 25, and ScoreCounter subtracts 25 points per
	/// mistake.
	/// </summary>
	public int mistakes;
	/// <summary>
	/// ScoreCounter multiplies this in place by 25 to turn it into points.
	/// </summary>
	public int Bouns;
	public Text[] mistakesTxt;
	public GameObject[] stars;
	public Text BounsTxt;

	/// <summary>
	/// Index into players of the car being driven.
	/// </summary>
	int argu;
	public GameObject correctIndi;
	public GameObject NoIndi;
	public GameObject NoSeat;
	public GameObject UseSeat;
	public GameObject RedLight;
	public GameObject GreenLight;
	public GameObject Collis;
	public GameObject Speed;
	public GameObject Illegal;

	public bool turn = false;
	public bool tmestop;

	/// <summary>
	/// Blocks repeated speed warnings until waiting clears it four seconds later.
	/// </summary>
	bool wait;

	public GameObject tutCanvas;

	public SampleAd Adsobj;

	void Start ()
	{
		Adsobj = FindObjectOfType(typeof(SampleAd)) as SampleAd;
		// This runs before the singleton check, so a duplicate Popwindows also requests an
		// interstitial.
		Adsobj.chartboostAdsInter();
		if (instance == null) 
		{
			instance = this;
		} 
		else 
		{
			return;
		}

		Time.timeScale = 1;
		// int.Parse throws if the level arguments are not an integer.
		argu = int.Parse (MadLevelManager.MadLevel.arguments);

		// Arguments of 7 or more mean the level uses the player's selected car instead.
		if (argu >= 7) {

			argu = PlayerPrefs.GetInt ("SelectedCar");
		}

		success.SetActive (false);
		pause.SetActive (false);
		fail.SetActive (false);
		tmestop = false;
		print (PlayerPrefs.GetString ("optSteering"));
	}

	// Update is called once per frame
	void Update () 
	{
		// LevelFail sets failLevel, so this triggers only once.
		if (mistakes == 25 && !failLevel) 
		{
			LevelFail ();
		}

		// All four labels are refreshed every frame from the stored total, so they show
		// ScoreCounter's addition as soon as it is saved.
		failScore.text = PlayerPrefs.GetInt ("PlayerScore").ToString ();
		TotalScore.text = PlayerPrefs.GetInt ("PlayerScore").ToString ();
		PauseScore.text = PlayerPrefs.GetInt ("PlayerScore").ToString ();
		Cash.text = PlayerPrefs.GetInt ("PlayerScore").ToString ();




		if (!gameEnd)
		{
			// The timer is formatted before the subtraction, so the label shows the time at the
			// start of the frame. Once the timer reaches zero, LevelFail runs and gameEnd stops
			// further timer checks.
			if (myTimer > 0) 
			{
				ConvertTimer ();	
				myTimer -= Time.deltaTime;

			} 
			else if (myTimer <= 0.0f) 
			{

				LevelFail ();
				myTimer = 0;
				ConvertTimer ();

				gameEnd = true;
			}
		}


		// Above speed 70 the Speed warning is shown. The wait flag keeps this from firing again
		// for four seconds, and Speed is not hidden here.
		if (players[argu].GetComponent<RCC_CarControllerV3> ().speed > 70 && !wait) 
		{
			wait = true;
			Speed.SetActive (true);
			StartCoroutine (waiting());
		}
	
	}
	IEnumerator waiting()
	{
		yield return new WaitForSeconds (4);
		wait = false;
	}
	public void ConvertTimer()
	{
		// Example: 125.7 gives Floor(2.095)=2, shown as "02", and 125.7 % 60 = 5.7, floored to
		// "05", so the label reads "02:05".
		string minutes = Mathf.Floor(myTimer/60).ToString("00");
		string seconds = Mathf.Floor(myTimer % 60).ToString("00");

		timerTxt.text =  minutes + ":" + seconds;
	}
	public void LevelFail()
	{
		
		Adsobj.unityAdsWithAdmob ();
		failLevel = true;
		pausebtn.interactable = false;
		players[argu].GetComponent<RCC_CarControllerV3> ().canControl = false;
		RccCanvas.SetActive (false);
		// The fail panel appears only after the fade clip's length has passed.
		StartCoroutine (waitForLevelFail());
		gameEnd = true;
	}
	public void TutCanvasFalse()
	{
		tutCanvas.SetActive (false);
	}
	IEnumerator waitForLevelFail()
	{
		fadeIn.SetActive (true);
		yield return new WaitForSeconds (clip.length);
		fail.SetActive (true);
		mistakesTxt [0].text = mistakes.ToString ();
		fadeIn.SetActive (false);

	}

	public void LevelUp ()
	{
		// A failure already in progress blocks success, so the success and fail panels never both
		// open from here.
		if (!failLevel) {
			pausebtn.interactable = false;
			ScoreCounter ();
			StartCoroutine (waitForLevelUp ());
			players [argu].GetComponent<RCC_CarControllerV3> ().canControl = false;
			RccCanvas.SetActive (false);
			gameEnd = true;

		}
	}

	IEnumerator waitForLevelUp()
	{
		fadeIn.SetActive (true);
		yield return new WaitForSeconds (clip.length);
		success.SetActive (true);
		fadeIn.SetActive (false);
	}





	public void menu()
	{
		Application.LoadLevel ("MainMenu");
		fadeIn.SetActive (true);
	}

	public void next()
	{
		Adsobj.unityAdsWithAdmob ();
		Time.timeScale = 1;
		completed = true;
		MarkLevelCompleted ();
		// The coroutine is started by its name string, so the name must match the WaitForAnimation
		// method; the fade stays visible during its two-second wait.
		StartCoroutine ("WaitForAnimation");
		fadeIn.SetActive (true);

	}

	public void Pause()
	{
		// Pause stops the timer through gameEnd but leaves Time.timeScale unchanged, so the car is
		// held in place by freezing its Rigidbody instead.
		tmestop = true;
		gameEnd = true;
		pausebtn.interactable = false;
		StartCoroutine (PausewaitAnimation ());
	}
	IEnumerator PausewaitAnimation()
	{
		yield return new WaitForSeconds (clip.length);
		pause.SetActive (true);
		// Freezes all position axes and rotation while paused; resume clears every constraint.
		players [argu].GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;


	}

	public void back()
	{
		success.SetActive (false);
		Time.timeScale = 1;
		pausebtn.interactable = true;
		Application.LoadLevel ("MainMenu");

	}
	public void restart()
	{
		Time.timeScale = 1;
		// Reloads the current scene by its index.
		Application.LoadLevel (Application.loadedLevel);
		pausebtn.interactable = true;
	}
	public void Rate()
	{
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.drivingschool");

	}


	public void resume()
	{
		
		gameEnd = false;
		pause.SetActive (false);
		pausebtn.interactable = true;
		players [argu].GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.None;

	}

	IEnumerator WaitForAnimation ()
	{
		yield return new WaitForSeconds (2);
		// A completed level first continues an extension level, then loads the next Level in its
		// group, and otherwise falls back to level select.
		if (completed) {
			// if level has extension type (like endless or timed level)
			if (MadLevelManager.MadLevel.hasExtension && MadLevelManager.MadLevel.CanContinue ()) {
				MadLevelManager.MadLevel.Continue ();
			} else if (MadLevelManager.MadLevel.HasNextInGroup (MadLevelManager.MadLevel.Type.Level)) {
				MadLevelManager.MadLevel.LoadNextInGroup (MadLevelManager.MadLevel.Type.Level);
			} else {
				// if no level is left, go back to level select screen
				LoadLevelSelectScreen ();
			}
		} else {
			// if not completed level
			LoadLevelSelectScreen ();
		}
	}

	public void LoadLevelSelectScreen ()
	{
		// A level named "MainLevel" is preferred; otherwise the first level of type Other in the
		// current group, by order, is loaded.
		if (MadLevelManager.MadLevel.activeConfiguration.FindLevelByName ("MainLevel") != null) {
			
			MadLevelManager.MadLevel.LoadLevelByName ("MainLevel");
		}
		else {
			// load any "other" level in this group
			string groupName = MadLevelManager.MadLevel.currentGroupName;
			var group = MadLevelManager.MadLevel.activeConfiguration.FindGroupByName(groupName);

			var lvl = MadLevelManager.MadLevel.activeConfiguration.levels
				.Where(level => level.groupId == group.id && level.type == MadLevelManager.MadLevel.Type.Other)
				.OrderBy(level => level.order).FirstOrDefault();

			if (lvl != null) {
				MadLevelManager.MadLevel.LoadLevelByName (lvl.name);
			}
			else {
				// If neither is found, only an error is logged and the scene stays as it is.
				Debug.LogError ("Cannot found level to get back to :-(");
			}
		}
	}

	private void MarkLevelCompleted()
	{
		MadLevelManager.MadLevelProfile.SetCompleted(MadLevelManager.MadLevel.currentLevelName, true);
		completed = true;
	}


	public void ScoreCounter()
	{
		// Example: Bouns 2 becomes 50 and 3 mistakes cost 75, so EndScore is 975. That lights the
		// first two stars (above 500 and 800) but not the third, which needs more than 1000.
		int FinalScore=1000;

		Bouns *= 25;
		BounsTxt.text = Bouns.ToString ();

		int EndScore =FinalScore + Bouns - mistakes * 25;

		if (EndScore > 500) 
		{
			stars [0].SetActive (true);
		}

		if (EndScore > 800) 
		{
			stars [1].SetActive (true);
		}

		if (EndScore > 1000) 
		{
			stars [2].SetActive (true);
		}

		// Adds to the running total that MainMenu and Update display.
		var score = PlayerPrefs.GetInt ("PlayerScore");
		score += EndScore;
		PlayerPrefs.SetInt ("PlayerScore", score);

		mistakesTxt [1].text = mistakes.ToString ();
	}
}
