// A test a job of shared/jobs.md through the host, then the rules they rest on; one class, as the engine is static.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	/// <summary>
	/// The rating link that both the menu's and the level's rate buttons are expected to open, as
	/// the OpenURL stub prints it.
	/// </summary>
	const string StorePage = "OpenURL https://play.google.com/store/apps/details?id=com.example.drivingschool";
	static MainMenu Menu => MainMenu.instance;
	static Popwindows Level => Popwindows.instance;
	static bool On (GameObject shown) => shown.activeSelf;
	static bool Drivable (int car) => Level.players[car].GetComponent<RCC_CarControllerV3> ().canControl;
	/// <summary>
	/// Each command runs with its frames before the next, and the text they print and the screens
	/// they list are joined.
	/// </summary>
	static string Run (params string[] commands) => string.Concat (commands.Select (Host.Run));

	// No promo server answers unless a test starts one.
	public GameTests () => Environment.SetEnvironmentVariable ("STUDIO_SERVER", "127.0.0.1:9");

	[Fact]
	public void MainMenuOpensWithTheSavedScore ()
	{
		// Starting in a level and clicking menu checks the score after a scene change; Portrait is
		// set first, so the assertion shows the menu setting LandscapeLeft.
		Host.Start ("Level1");
		PlayerPrefs.SetInt ("PlayerScore", 1500);
		Screen.orientation = ScreenOrientation.Portrait;
		Run ("click menu");
		Assert.False (On (Menu.Settings) || On (Menu.Rate) || On (Menu.Exit));
		Assert.Equal ((ScreenOrientation.LandscapeLeft, "1500"), (Screen.orientation, Menu.Score.text));
	}

	[Fact]
	public void PlayShowsAnAdThenLoadsTheLevel ()
	{
		Host.Start ("MainMenu");
		// The ad line must come before the line naming the new scene; "(.|\n)*" lets the match
		// span lines.
		Assert.Matches ("Ad: AppLovin\n(.|\n)*scene Level2", Run ("click play Level2"));
	}

	[Fact]
	public void SettingsSaveTheSteering ()
	{
		Host.Start ("MainMenu");
		// Escape shows the rating popup first, so the assertions check that opening settings hides
		// it.
		Run ("key Escape", "click settings");
		Assert.False (On (Menu.Rate) || On (Menu.Exit));
		Assert.True (On (Menu.Settings));
		Run ("click SettingsWindExit");
		Assert.False (On (Menu.Settings));
		foreach (var option in new[] { "Tilt", "Touch", "Steer" })
		{
			Run ("click settings", "click opt" + option);
			Assert.Equal (option, PlayerPrefs.GetString ("optSteering"));
			Assert.False (On (Menu.Settings));
		}
		Assert.Contains ("Steer\n", Run ("click play Level1"));
	}

	[Fact]
	public void SoundTurnsOffAndOn ()
	{
		Host.Start ("MainMenu");
		Run ("click triggerAudio");
		// The Resources stub names each sprite after its path, so the sprite name shows which icon
		// was set.
		Assert.Equal ((0f, "off"), (AudioListener.volume, Menu.volumeBtn.GetComponent<Image> ().sprite.name));
		Run ("click triggerAudio");
		Assert.Equal ((1f, "on"), (AudioListener.volume, Menu.volumeBtn.GetComponent<Image> ().sprite.name));
	}

	[Fact]
	public void EscapeAsksForARatingThenExit ()
	{
		Host.Start ("MainMenu");
		Run ("key Escape");
		Assert.True (On (Menu.Rate));
		Run ("click Ratelater");
		Assert.True (On (Menu.Exit) && !On (Menu.Rate));
		Run ("click ExitNo");
		Assert.False (On (Menu.Exit));
		Assert.Contains (StorePage, Run ("key Escape", "click RateNow"));
		Assert.False (On (Menu.Rate));
		Assert.Contains ("Quit", Run ("click Exityes"));
	}

	[Fact]
	public void StorePagesOpen ()
	{
		Host.Start ("MainMenu");
		Assert.Contains (StorePage, Run ("click rateUrl"));
		Assert.Contains ("OpenURL https://play.google.com/store/apps/developer?id=Example+Studio", Run ("click moregames"));
		Host.Start ("Level1");
		Assert.Contains (StorePage, Run ("click Rate"));
	}

	[Fact]
	public void ALevelDrivesTheCarOfItsArgumentsOrTheSelectedCar ()
	{
		Assert.Contains ("Ad: Chartboost interstitial", Host.Start ("Level2"));
		Assert.False (On (Level.success) || On (Level.pause) || On (Level.fail));
		PlayerPrefs.SetInt ("SelectedCar", 4);
		Run ("click LevelUp");
		Assert.True (Drivable (0) && !Drivable (1));
		// Each command's frames run before the next command, so Level3 is loaded by the time
		// LevelUp runs.
		Run ("click menu", "click play Level3", "click LevelUp");
		Assert.False (Drivable (4));
	}

	[Fact]
	public void TheClockCountsDownToAFail ()
	{
		Host.Start ("Level1");
		PlayerPrefs.SetInt ("PlayerScore", 300);
		// Start's 0.1 s and 105 frames make 10.6 s of play.
		Run ("wait 10.5");
		Assert.Equal ("03:59", Level.timerTxt.text);
		Assert.All (new[] { Level.Cash, Level.failScore, Level.PauseScore, Level.TotalScore }, t => Assert.Equal ("300", t.text));
		// At 249.6 s the level has not yet failed; at 252.1 s the fail panel shows and the clock
		// reads zero.
		Run ("wait 239");
		Assert.False (Level.failLevel);
		Run ("wait 2.5");
		Assert.True (On (Level.fail));
		Assert.Equal ("00:00", Level.timerTxt.text);
	}

	[Fact]
	public void SpeedingShowsAPopupOnceIn4Seconds ()
	{
		Host.Start ("Level1");
		Run ("car 70 Off");
		Assert.False (On (Level.Speed));
		// The popup is still hidden 3.6 s after the frame that set the speed to 71; one more
		// second shows it.
		Run ("car 71 Off", "enter Lane 3", "wait 3.5");
		Assert.False (On (Level.Speed));
		Run ("wait 1");
		Assert.True (On (Level.Speed));
	}

	[Fact]
	public void LaneChangesScoreTheIndicator ()
	{
		Host.Start ("Level1");
		Run ("car 40 Left", "enter Lane 1", "exit Lane 1");
		Assert.True (On (Level.correctIndi));
		Run ("enter Lane 3");
		Assert.True (On (Level.Illegal) && !On (Level.correctIndi));
		Run ("exit Lane 3");
		Assert.True (On (Level.Illegal));
		Assert.Equal ((1, 1), (Level.Bouns, Level.mistakes));
	}

	[Fact]
	public void LevelFailShowsTheFailPanel ()
	{
		Host.Start ("Level1");
		// The ad prints at once, while the fail panel is expected only after another second, with
		// fadeIn hidden again.
		Assert.Contains ("Ad: Unity Ads / AdMob", Run ("enter Lane 3", "click LevelFail"));
		Assert.False (Level.pausebtn.interactable || Drivable (0) || On (Level.RccCanvas) || On (Level.fail));
		Run ("wait 1");
		Assert.True (On (Level.fail) && !On (Level.fadeIn));
		Assert.Equal ("1", Level.mistakesTxt[0].text);
	}

	[Fact]
	public void LevelUpScoresAndShowsSuccess ()
	{
		Host.Start ("Level1");
		PlayerPrefs.SetInt ("PlayerScore", 100);
		Run ("car 40 Left", "enter Lane 1", "exit Lane 1", "enter Lane 3", "click LevelUp");
		// The 100 already saved, plus 1000 for a run with one bonus and one mistake.
		Assert.Equal (1100, PlayerPrefs.GetInt ("PlayerScore"));
		Assert.Equal (("25", "1"), (Level.BounsTxt.text, Level.mistakesTxt[1].text));
		Assert.False (Level.pausebtn.interactable || Drivable (0) || On (Level.RccCanvas));
		Run ("wait 1");
		Assert.True (On (Level.success));
	}

	[Fact]
	public void PauseFreezesTheCar ()
	{
		Host.Start ("Level1");
		var car = Level.players[0].GetComponent<Rigidbody> ();
		Run ("click Pause", "wait 1");
		Assert.True (On (Level.pause) && !Level.pausebtn.interactable);
		Assert.NotEqual (RigidbodyConstraints.None, car.constraints);
		Run ("click resume");
		Assert.True (!On (Level.pause) && Level.pausebtn.interactable);
		Assert.Equal (RigidbodyConstraints.None, car.constraints);
	}

	[Fact]
	public void NextLoadsTheNextLevel ()
	{
		Host.Start ("Level1");
		// After 19 frames, 1.9 s, the ad has shown and Level1 is marked completed but not yet
		// left; two more frames load Level2.
		Assert.Contains ("Ad: Unity Ads / AdMob", Run ("click next", "wait 1.8"));
		Assert.Equal ((1, "Level1"), (PlayerPrefs.GetInt ("Level1 completed"), MadLevel.currentLevelName));
		Assert.Contains ("scene Level2", Run ("wait 0.2"));
	}

	[Fact]
	public void MenuBackAndRestart ()
	{
		Host.Start ("Level2");
		var level = Level;
		Assert.Contains ("scene Level2", Run ("click restart"));
		Assert.NotSame (level, Level);
		Assert.Contains ("scene MainMenu", Run ("click back"));
		Assert.Contains ("scene MainMenu", Run ("click play Level1", "click menu"));
	}

	[Fact]
	public void TheTutorialHides ()
	{
		Host.Start ("Level1");
		Run ("click TutCanvasFalse");
		Assert.False (On (Level.tutCanvas));
	}

	[Fact]
	public void PromotesAnAppOfTheStudiosServer ()
	{
		Host.Start ("MainMenu");
		// Nothing normally listens on port 9 of the loopback address, so the request fails;
		// readTxtURL is expected to print its error and keep both promo buttons hidden.
		Assert.Contains ("Error .. ", Run ("wait 0.2"));
		var promo = UnityEngine.Object.FindObjectOfType<readTxtURL> ();
		Assert.False (On (promo.btnObject) || On (promo.btnObject1));
		// Binding to port 0 lets the system pick a free port, which is released and then handed to
		// the HttpListener.
		var probe = new System.Net.Sockets.TcpListener (IPAddress.Loopback, 0);
		probe.Start ();
		var server = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop ();
		using var listener = new HttpListener ();
		listener.Prefixes.Add ("http://" + server + "/");
		listener.Start ();
		var titles = $"0|A|http://a.example/|http://{server}/0.png^1|B|http://b.example/|http://{server}/1.png";
		Task.Run (() =>
		{
			// The loop ends only when the listener is disposed at the end of the test, which makes
			// GetContext throw inside the task.
			for (var c = listener.GetContext (); ; c = listener.GetContext ())
				c.Response.Close (Encoding.UTF8.GetBytes (c.Request.RawUrl == "/Ads/links.txt" ? "2" : titles), false);
		});
		// The WWW stub sends requests for the studio's host to this local server, and
		// /Ads/links.txt is answered with "2".
		Environment.SetEnvironmentVariable ("STUDIO_SERVER", server);
		Host.Start ("MainMenu");
		Run ("wait 0.3");
		promo = UnityEngine.Object.FindObjectOfType<readTxtURL> ();
		// The WWW stub names each texture after its URL, and Sprite.Create passes that name on, so
		// the sprite names tell which icon was fetched.
		var icon = $"http://{server}/{promo.rndNumber}.png";
		Assert.Equal ((icon, icon), (promo.btnObject.GetComponent<Image> ().sprite.name, promo.btnObject1.GetComponent<Image> ().sprite.name));
		// rndNumber 0 expects a.example and 1 expects b.example.
		Assert.Contains ($"OpenURL http://{"ab"[promo.rndNumber]}.example/", Run ("click onClickLink"));
	}

	// The rules the jobs rest on.

	[Theory]
	[InlineData (0, 20, 500, "")]
	[InlineData (0, 8, 800, "0")]
	[InlineData (0, 0, 1000, "01")]
	[InlineData (1, 0, 1025, "012")]
	public void AStarForAScoreOverEachThreshold (int bonuses, int mistakes, int score, string stars)
	{
		Host.Start ("Level1");
		(Level.Bouns, Level.mistakes) = (bonuses, mistakes);
		// PlayerScore starts at 0 after Host.Start. The cases fit 1000 plus 25 per bonus less 25
		// per mistake: 1000 - 8 × 25 = 800 earns only the first star, and 1025 earns all three.
		Run ("click LevelUp");
		Assert.Equal (score, PlayerPrefs.GetInt ("PlayerScore"));
		Assert.Equal (stars, string.Concat (Enumerable.Range (0, 3).Where (i => On (Level.stars[i]))));
	}

	[Fact]
	public void OnlyTheLanesSideCountsAndMistake25Fails ()
	{
		Host.Start ("Level1");
		Run ("car 40 Right", "enter Lane 2", "exit Lane 2", "enter Lane 1", "exit Lane 1", "car 40 Off", "enter Lane 2", "exit Lane 2");
		Assert.Equal ((1, 2), (Level.Bouns, Level.mistakes));
		// The 22 more mistakes in Lane 3 bring the count to 24 without a fail; the next entry, the
		// 25th, sets failLevel.
		for (int i = 0; i < 22; i++)
			Run ("enter Lane 3", "exit Lane 3");
		Assert.False (Level.failLevel);
		Run ("enter Lane 3");
		Assert.True (Level.failLevel);
	}

	[Fact]
	public void NextGoesToTheExtensionNextLevelOrLevelSelect ()
	{
		Host.Start ("Level3");
		Assert.Contains ("scene MainLevel", Run ("click next", "wait 2"));
		var levels = MadLevel.activeConfiguration;
		// Level1 has the extension Bonus; Level3 has neither an extension nor a later Level in
		// group Main.
		MadLevel.activeConfiguration = new MadLevelConfiguration ("MainMenu Other Main\nLevel1 Level Main 0 Bonus\nLevel3 Level Main 2\nCredits Other Main");
		Host.Start ("Level1");
		var bonus = Run ("click next", "wait 2");
		Host.Start ("Level3");
		var menu = Run ("click next", "wait 2");
		// The shared configuration is put back before asserting, so a failed assertion does not
		// leave it in place for the other tests.
		MadLevel.activeConfiguration = levels;
		Assert.Contains ("scene Bonus", bonus);
		Assert.Contains ("scene MainMenu", menu);
	}
}
