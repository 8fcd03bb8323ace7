/*
 * Drives the main menu screen. It shows the stored player score and switches the settings, rate
 * and exit panels in response to UI buttons. It also stores the chosen steering mode in
 * PlayerPrefs under "optSteering". The Escape key opens the rate panel through ExitWindow, and
 * choosing "later" there shows the exit panel, whose yes button quits the application. A SampleAd
 * found in Start is asked for an ad before play loads a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;


public class MainMenu : MonoBehaviour
{

	/// <summary>
	/// Set by the first MainMenu to run Awake; any later instance leaves it unchanged.
	/// </summary>
	public static MainMenu instance;
	public GameObject MainPanel;
	public GameObject Settings;
	public GameObject Rate;
	public GameObject Exit;
	public Button volumeBtn;
	public static bool purchase;
	public Text Score;
	public SampleAd AdsObj;



	void Awake()
	{

		// These run before the singleton check, so every instance hides its panels, even a
		// duplicate.
		Settings.SetActive (false);
		Exit.SetActive (false);
		Rate.SetActive (false);

		if (instance == null) 
		{
			instance = this;
		} 
		else 
		{
			// A duplicate stops here and does not set the orientation or the time scale.
			return;
		}

		Screen.orientation = ScreenOrientation.LandscapeLeft;
		// Time.timeScale persists across scene loads, so this undoes any pause or slow-down left
		// by a gameplay scene.
		Time.timeScale = 1;
	}





	void Start () 
	{
		AdsObj = FindObjectOfType(typeof(SampleAd)) as SampleAd;

		// GetInt returns 0 for a missing key, so a fresh install shows "0".
		Score.text = PlayerPrefs.GetInt ("PlayerScore").ToString ();


	}

	IEnumerator Wait()
	{
		yield return new WaitForSeconds (5);

		if (!purchase) 
		{
			purchase = true;
		}
	}


	public void Purchasedclose()
	{
		
	}


	void Update () 
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			ExitWindow ();
		}
	}


	public void play(string name)
	{

		// AdsObj comes from Start, so play depends on a SampleAd being present in the scene.
		AdsObj.appLovinAd ();
		SceneManager.LoadScene (name);

	}

	IEnumerator playTheGame ()
	{
		yield return new WaitForSeconds (2);

		Application.LoadLevel ("LevelSelect");

	}

	public void rateUrl()
	{

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.drivingschool");

	}

	public void settings()
	{
		Exit.SetActive (false);
		Rate.SetActive (false);
		Settings.SetActive (true);
	}

	public void moregames()
	{
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
	}

	public void ExitWindow()
	{
		Exit.SetActive (false);
		Rate.SetActive (true);
		Settings.SetActive (false);

	}

	public void Exityes()
	{
		Application.Quit ();
	}

	public void ExitNo()
	{
		MainPanel.SetActive (true);
		Exit.SetActive (false);
	}

	public void RateNow()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.drivingschool");
		MainPanel.SetActive (true);
		Rate.SetActive (false);
		Exit.SetActive (false);
	}

	public void Ratelater()
	{
		Rate.SetActive (false);
		 Exit.SetActive (true);
	}

	public void SettingsWindExit()
	{
		Settings.SetActive (false);
	}

	public void triggerAudio () 
	{
		// Any nonzero volume counts as on. Switching back on sets full volume 1, not the earlier
		// level, and swaps the button sprite for the Resources asset "off" or "on".
		if(AudioListener.volume > 0)
		{
			AudioListener.volume = 0;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("off");


		}

		else
		{
			AudioListener.volume = 1;
			volumeBtn.GetComponent<Image>().sprite = Resources.Load<Sprite>("on");


		}

	}

	public void optTilt()
	{
		// Each of the three opt methods stores one steering name, then returns to the main panel
		// with settings closed.
		PlayerPrefs.SetString ("optSteering","Tilt");
		MainPanel.SetActive (true);
		Settings.SetActive (false);

	}

	public void optTouch()
	{
		PlayerPrefs.SetString ("optSteering","Touch");
		MainPanel.SetActive (true);
		Settings.SetActive (false);

	}

	public void optSteer()
	{
		PlayerPrefs.SetString ("optSteering","Steer");
		MainPanel.SetActive (true);
		Settings.SetActive (false);

	}



}
