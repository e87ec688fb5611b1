/*
 * Runs the example game in a fresh process for each run through Game.Run and checks what it
 * prints, mostly by counting exact lines with Game.Count. The typed lines tap and click inputs,
 * wait to advance game time, report collisions with hit, call a member by name and show the scene,
 * and most assertions count lines from those show printouts. Most tests start a round first
 * through the Round helper. One test runs against a Server, and the others use an address where
 * nothing listens. Tests that reuse a PLAYERPREFS file across runs check the settings that were
 * saved.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The jobs that run without the DB kit server: the menu, a round, firing, hits, sound, news.
/// </summary>
public class PlayTests
{
	/// <summary>
	/// Prefixes the menu and story taps, so the given lines run inside a started round.
	/// </summary>
	static string[] Round(params string[] _Lines)
	{
		return Game.After(Game.Round, _Lines);
	}

	[Fact]
	public void StartShowsTheMenuOfTheDeviceFolder()
	{
		string output = Game.Run("show");
		Assert.Contains("CalcValue 0.9375", output);
		Assert.Equal(1, Game.Count(output, "GalaxyS3Menu(Clone)"));
		Assert.Equal(1, Game.Count(output, "Input_Menu_Defend"));
		Assert.Equal(0, Game.Count(output, "Gui_Game"));
		Assert.Equal(0, Game.Count(output, "Gui_Story"));
		// Without a good download, the high-score button stays hidden.
		Assert.Equal(0, Game.Count(output, "Input_Menu_HighScore"));
	}

	[Fact]
	public void TheInspectorOverrideWinsOverTheDeviceModel()
	{
		// The printed device model stays GT-I9300 while the iPad2 menu is built, so the menu
		// follows the DEVICE_MODEL setting rather than the model.
		string output = Game.Run(new Dictionary<string, string> { { "DEVICE_MODEL", "iPad2" } }, "show");
		Assert.Contains("samsung GT-I9300", output);
		Assert.Equal(1, Game.Count(output, "iPad2Menu(Clone)"));
	}

	[Fact]
	public void ARoundLaunchesRocketsOnTheScheduleAndRunsTheClock()
	{
		// The story screen is shown once, then the round twice; lines expected twice appear in
		// both round shows, and 2.5 seconds in, the clock reads 0:02 because the half second is
		// dropped.
		string output = Game.Run("tap Input_Menu_Defend", "show", "tap Input_Story_Ready", "show", "wait 2.5", "show");
		Assert.Equal(1, Game.Count(output, "Gui_Global_Story1"));
		Assert.Equal(1, Game.Count(output, "Input_Story_Ready"));
		Assert.Equal(1, Game.Count(output, "Restart Game"));
		Assert.Equal(2, Game.Count(output, "Gui_Game_Life04 animation Alive"));
		Assert.Equal(2, Game.Count(output, "Gui_Game_Background00 animator BackgroundInit"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_WorldPlace animation 00"));
		Assert.Equal(2, Game.Count(output, "Missile_Texture"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_TimeTxt \"0:02\""));
	}

	[Fact]
	public void SixReleasedRocketsBringTheSecondBackground()
	{
		string[] floor = Enumerable.Repeat("hit Missile(Clone) Gui_Game_Floor", 4).ToArray();
		// Four rockets land on the floor and two are shot down, six released in all, before the
		// background is expected to switch from 00 to 01.
		string output = Game.Run(Round(new[] { "wait 6.2" }.Concat(floor).Concat(new[] {
			"click 400 100", "hit Bullet0 Missile(Clone)", "wait 0.6", "click 400 100", "hit Bullet1 Missile(Clone)", "wait 0.5", "show" }).ToArray()));
		Assert.Equal(1, Game.Count(output, "Gui_Game_Background01 animator BackgroundIn"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_Background00 animator BackgroundOut"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_WorldPlace animation 01"));
	}

	[Fact]
	public void AClickFiresABulletFromThePool()
	{
		// A shot costs 10 points, so the score reads -10, and the pool line shows three bullets
		// with one of them in use.
		string output = Game.Run(Round("wait 1", "click 400 100", "show"));
		Assert.Equal(1, Game.Count(output, "Bullet0"));
		Assert.Equal(1, Game.Count(output, "Sound: Shoot at volume 0.2"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_MissileTxt \"1\""));
		Assert.Equal(1, Game.Count(output, "Gui_Game_ScoreTxt \"-10\""));
		Assert.Equal(1, Game.Count(output, "HeadUpText \"Availiable: 2, Total: 3\""));
	}

	[Fact]
	public void ShotsAreSpacedKeptBelowTheTopEighthAndRemovedAfterThreeSeconds()
	{
		// Of the six fire inputs only two fire, so the counter reads 2: the repeated click and the
		// repeated touch come too soon, and the click at y 470 does not fire.
		string output = Game.Run(Round("wait 1", "click 400 100", "click 400 100", "wait 0.6", "click 400 470",
			"touch 300 100", "touch 300 100", "show", "wait 3.1", "click 400 100", "show"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_MissileTxt \"2\""));
		Assert.Equal(1, Game.Count(output, "Bullet1"));
		// Destroyed bullets leave the pool: the next shot needs a new copy.
		Assert.Equal(1, Game.Count(output, "HeadUpText \"Availiable: 0, Total: 1\""));
		Assert.Equal(1, Game.Count(output, "Bullet2"));
	}

	[Fact]
	public void ABulletThatMeetsARocketScores()
	{
		// The score goes to -10 for the shot, and with the hit it reads 100, which matches 400
		// after four such hits in WonRound.
		string output = Game.Run(Round("wait 1.5", "click 400 100", "hit Bullet0 Missile(Clone)", "wait 0.6", "show"));
		Assert.Equal(1, Game.Count(output, "Sound: Explosion01 at volume 1"));
		Assert.Equal(1, Game.Count(output, "Sound: SE_Gling at volume 0.15"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_RocketTxt \"1\""));
		Assert.Equal(1, Game.Count(output, "Gui_Game_ScoreTxt \"100\""));
		Assert.Equal(1, Game.Count(output, "Score(Clone)"));
	}

	[Fact]
	public void AStoppedBulletMissesASecondRocketAndBothAreRemoved()
	{
		// The same bullet is reported hitting twice, and the second hit is expected to print the
		// no-contact line and leave the rocket count at 1.
		string output = Game.Run(Round("wait 2.5", "click 400 100", "hit Bullet0 Missile(Clone)", "hit Bullet0 Missile(Clone)",
			"wait 1.1", "show", "wait 1", "show"));
		Assert.Contains("No contact between Bullet0 and Missile(Clone)", output);
		Assert.Equal(2, Game.Count(output, "Gui_Game_RocketTxt \"1\""));
		// Rockets 2 and 3, then 2 to 4: the one hit is gone after a second, the bullet after two.
		Assert.Equal(5, Game.Count(output, "Missile_Texture"));
		Assert.Equal(1, Game.Count(output, "Bullet0"));
	}

	[Fact]
	public void ARocketOnTheFloorCostsALifeAndFlashesRed()
	{
		// The red box appears in the show right after the hit and is gone 1.3 seconds later, while
		// Life04 stays dead in both shows.
		string output = Game.Run(Round("wait 1.5", "hit Missile(Clone) Gui_Game_Floor", "show", "wait 1.3", "show"));
		Assert.Equal(2, Game.Count(output, "Gui_Game_Life04 animation Dead"));
		Assert.Equal(2, Game.Count(output, "Gui_Game_Life03 animation Alive"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_RedBox"));
	}

	[Fact]
	public void TheLastLifeLostEndsTheGameLost()
	{
		using (Server server = new Server())
		{
			// After 5.2 seconds, five floor hits take the lives from Life04 down to Life00, one
			// each, and the lost game shows its screen without the red box.
			string output = server.Run(Round(new[] { "wait 5.2" }.Concat(Enumerable.Repeat("hit Missile(Clone) Gui_Game_Floor", 5)).Concat(new[] { "show" }).ToArray()));
			Assert.Contains("Game Over False", output);
			Assert.Equal(1, Game.Count(output, "Gui_Game_Life00 animation Dead"));
			Assert.Equal(1, Game.Count(output, "Gui_Game_GameOverScreen"));
			Assert.Equal(0, Game.Count(output, "Gui_Game_RedBox"));
		}
	}

	[Fact]
	public void WithoutTheListARoundStillEndsAndViewOpensTheEmptyList()
	{
		// With no server listening, the won round still ends, and each of the two shows counted
		// here includes the game-over screen and its view button.
		string output = Game.Run(Game.After(Game.WonRound, "show", "tap Input_Game_ViewHighScore", "tap Input_Global_HighScoreBack", "show"));
		Assert.Equal(1, Game.Count(output, "Game Over True"));
		Assert.Equal(0, Game.Count(output, "Missile_Texture"));
		Assert.Equal(2, Game.Count(output, "Input_Game_ViewHighScore"));
		Assert.Equal(2, Game.Count(output, "Gui_Game_GameOverScreen"));
		Assert.DoesNotContain("NullReferenceException", output);
	}

	[Fact]
	public void TheSoundToggleMutesThenTurnsSoundBackOnAndSavesIt()
	{
		string prefs = Game.NewPrefs();
		Dictionary<string, string> settings = new Dictionary<string, string> { { "PLAYERPREFS", prefs } };
		// The second tap turns sound back on, so the saved file holds Sound as the string True,
		// and the shot fired while muted plays nothing.
		string output = Game.Run(settings, Round("wait 1", "tap Input_Game_Sound", "click 400 100", "show", "tap Input_Game_Sound", "show"));
		Assert.Equal(0, Game.Count(output, "Sound: Shoot at volume 0.2"));
		Assert.Equal(1, Game.Count(output, "Input_Game_Sound state Off"));
		Assert.Equal(3, Game.Count(output, "Sound: SE_Click at volume 1"));
		Assert.Contains("\"Sound\":\"True\"", File.ReadAllText(prefs));
	}

	[Fact]
	public void SoundSettingsAreKeptAndEffectsNeedAnIdleSource()
	{
		Dictionary<string, string> settings = new Dictionary<string, string> { { "PLAYERPREFS", Game.NewPrefs() } };
		// This first run only saves effects as off, and the second run, reusing the same file,
		// reads that value back before turning effects on.
		Game.Run(settings, "call SC_AudioManager SetSfx False");
		// Four Alarm requests in a row give three sounds, so one request finds no idle source;
		// with repeat on, SE_Gling plays three times in 2.5 seconds, and Explosion01 plays once.
		string output = Game.Run(settings, "call SC_AudioManager GetSfx", "call SC_AudioManager sfx", "call SC_AudioManager PlaySoundEffect Shoot",
			"call SC_AudioManager SetSfx True", "call SC_AudioManager PlaySoundEffect Alarm", "call SC_AudioManager PlaySoundEffect Alarm", "call SC_AudioManager PlaySoundEffect Alarm", "call SC_AudioManager PlaySoundEffect Alarm",
			"call SC_AudioManager PlayBackgroundSound Explosion01", "wait 2.5", "call SC_AudioManager shouldRepeat True",
			"call SC_AudioManager PlayBackgroundSound SE_Gling", "wait 2.5");
		Assert.Contains("SC_AudioManager.sfx = False", output);
		Assert.Equal(0, Game.Count(output, "Sound: Shoot at volume 0.2"));
		Assert.Equal(3, Game.Count(output, "Sound: Alarm at volume 0.2"));
		Assert.Equal(1, Game.Count(output, "Sound: Explosion01 at volume 1"));
		Assert.Equal(3, Game.Count(output, "Sound: SE_Gling at volume 1"));
	}

	[Fact]
	public void NewsShowsForTwoAndAHalfSecondsAndARequestMeanwhileIsDropped()
	{
		// The second request at 1.5 seconds falls inside the first one's 2.5 seconds and is
		// dropped, so at 2.6 seconds neither the background nor an empty text is left.
		string output = Game.Run(Round("call SC_GameLogic PopUpAnimation", "show", "wait 1.5", "call SC_GameLogic PopUpAnimation", "wait 1.1", "show"));
		Assert.Equal(1, Game.Count(output, "Gui_Game_PopUpBG"));
		Assert.Equal(0, Game.Count(output, "Gui_Game_PopUpTxt \"\""));
	}

	[Fact]
	public void AScorePopupRemovesItself()
	{
		// The score popup is counted once across both shows, so DestroyObject removed it before
		// the second one.
		string output = Game.Run(Round("wait 1.5", "click 400 100", "hit Bullet0 Missile(Clone)", "show", "call Score(Clone) DestroyObject", "show"));
		Assert.Equal(1, Game.Count(output, "Score(Clone)"));
	}

	[Fact]
	public void NotificationsAreKeptAcrossRuns()
	{
		// All three runs share one prefs file, so the value set in the second run is read by the
		// third.
		Dictionary<string, string> settings = new Dictionary<string, string> { { "PLAYERPREFS", Game.NewPrefs() } };
		Assert.Contains("SC_GuiManager.notifications = False", Game.Run(settings, "call SC_GuiManager notifications"));
		Game.Run(settings, "call SC_GuiManager SetNotifications True");
		Assert.Contains("SC_GuiManager.notifications = True", Game.Run(settings, "call SC_GuiManager notifications"));
	}
}
