/*
 * Tests that drive the game through a Server and check the text it prints back. Each test passes
 * `Run` a script of commands: `show`, `tap`, `key`, `type`, `wait` and `call` of a kit method with
 * space-separated arguments. The test then checks the returned output for expected fragments or
 * match counts. Each test makes its own server in a `using` block, and state carries across `Run`
 * calls on that server, so earlier scripts can seed the list or accounts that later ones read. The
 * final test uses `Game.Run` with no server and expects every call to report failure instead.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The jobs that go through the DB kit server stand-in, each with a server of its own.
/// </summary>
public class ServerTests
{
	/// <summary>
	/// Menu, list, back to menu: the menu markers are expected twice because the menu is shown
	/// before and after the list, and the list itself is shown once with ten empty names and zero
	/// amounts.
	/// </summary>
	[Fact]
	public void TheHighScoreListOpensFromTheMenuAfterTheDownload()
	{
		using (Server server = new Server())
		{
			string output = server.Run("show", "tap Input_Menu_HighScore", "show", "tap Input_Global_HighScoreBack", "show");
			Assert.Equal(2, Game.Count(output, "Input_Menu_HighScore"));
			Assert.Equal(1, Game.Count(output, "ScoreName01 \"Empty\""));
			Assert.Equal(1, Game.Count(output, "ScoreName10 \"Empty\""));
			Assert.Equal(1, Game.Count(output, "ScoreAmount10 \"0\""));
			Assert.Equal(2, Game.Count(output, "Input_Menu_Defend"));
		}
	}

	/// <summary>
	/// A fresh prefs file is handed to the game through the `PLAYERPREFS` setting. After the won
	/// round its stored `HighScore` must become 400.
	/// </summary>
	[Fact]
	public void AWonRoundShowsItsFiguresKeepsTheBestScoreAndOffersSave()
	{
		using (Server server = new Server())
		{
			string prefs = Game.NewPrefs();
			server.Settings["PLAYERPREFS"] = prefs;
			// The round is expected to end with 10 time, 4 hits, 4 misses and a score of 400. With
			// an empty list and fresh prefs, 400 is also the best score, so save is offered rather
			// than view.
			string output = server.Run(Game.After(Game.WonRound, "show"));
			Assert.Contains("Game Over True", output);
			Assert.Contains("Gui_Game_GameOverScreenTime \"10\"", output);
			Assert.Contains("Gui_Game_GameOverScreenMissed \"4\"", output);
			Assert.Contains("Gui_Game_GameOverScreenHit \"4\"", output);
			Assert.Contains("Gui_Game_GameOverScreenScore \"400\"", output);
			Assert.Contains("Gui_Game_GameOverScreenHighScore \"400\"", output);
			Assert.Equal(1, Game.Count(output, "Input_Game_SaveHighScore"));
			Assert.Equal(0, Game.Count(output, "Input_Game_ViewHighScore"));
			Assert.Equal(0, Game.Count(output, "Missile_Texture"));
			Assert.Contains("\"HighScore\":400", File.ReadAllText(prefs));
		}
	}

	/// <summary>
	/// On an empty list, 0 does not qualify but 1 does, so a score must be positive and above an
	/// entry.
	/// </summary>
	[Fact]
	public void OnlyAPositiveScoreAboveAListEntryQualifiesAndABetterStoredScoreStays()
	{
		using (Server server = new Server())
		{
			string output = server.Run("call SC_MenuLogic CheckForNewHighScore 0", "call SC_MenuLogic CheckForNewHighScore 1");
			Assert.Contains("SC_MenuLogic.CheckForNewHighScore = False", output);
			Assert.Contains("SC_MenuLogic.CheckForNewHighScore = True", output);
			// Ten presses of S fill the list with 1340 entries, so 1340 no longer qualifies and
			// 1341 does: the score must be strictly greater.
			server.Run(Enumerable.Repeat("key S", 10).ToArray());
			output = server.Run("call SC_MenuLogic CheckForNewHighScore 1340", "call SC_MenuLogic CheckForNewHighScore 1341");
			Assert.Contains("SC_MenuLogic.CheckForNewHighScore = False", output);
			Assert.Contains("SC_MenuLogic.CheckForNewHighScore = True", output);
			string prefs = Game.NewPrefs();
			// A stored best of 1000 is above the 400 this round earns, so 1000 is shown and kept
			// in the file, and only view is offered.
			File.WriteAllText(prefs, "{\"HighScore\":1000}");
			server.Settings["PLAYERPREFS"] = prefs;
			output = server.Run(Game.After(Game.WonRound, "show"));
			Assert.Contains("Gui_Game_GameOverScreenHighScore \"1000\"", output);
			Assert.Equal(1, Game.Count(output, "Input_Game_ViewHighScore"));
			Assert.Equal(0, Game.Count(output, "Input_Game_SaveHighScore"));
			Assert.Contains("\"HighScore\":1000", File.ReadAllText(prefs));
		}
	}

	[Fact]
	public void ASavedNameTakesItsPlaceInTheList()
	{
		using (Server server = new Server())
		{
			// One press of S puts BigMan at 1340 first, so the saved 400 for Ann is expected in
			// second place.
			server.Run("key S");
			// The name box is tapped before typing, and the typed text is checked while still in
			// the box, before submit.
			string output = server.Run(Game.After(Game.WonRound, "tap Input_Game_SaveHighScore", "tap Input_Game_SubmitHighScoreTextBox", "type Ann", "show",
				"tap Input_Game_SubmitHighScore", "tap Input_Game_ViewHighScore", "show"));
			Assert.Equal(1, Game.Count(output, "Input_Game_SubmitHighScoreText \"Ann\""));
			Assert.Equal(1, Game.Count(output, "ScoreName01 \"BigMan\""));
			Assert.Equal(1, Game.Count(output, "ScoreName02 \"Ann\""));
			Assert.Equal(1, Game.Count(output, "ScoreAmount02 \"400\""));
		}
	}

	[Fact]
	public void AfterAGameTheListGoesBackToTheGameOverScreenAndPlayAgainRestarts()
	{
		using (Server server = new Server())
		{
			// With ten 1340 entries the round's 400 does not qualify, so the game over screen
			// offers view. BigMan fills even the tenth place.
			server.Run(Enumerable.Repeat("key S", 10).ToArray());
			// List, back to the game over screen, then close, which is expected to restart play
			// with the score at 0.
			string output = server.Run(Game.After(Game.WonRound, "tap Input_Game_ViewHighScore", "show", "tap Input_Global_HighScoreBack", "show",
				"tap Input_Game_PopUpsClose", "show"));
			Assert.Equal(1, Game.Count(output, "ScoreName10 \"BigMan\""));
			Assert.Equal(1, Game.Count(output, "Gui_Game_GameOverScreen"));
			Assert.Equal(1, Game.Count(output, "Input_Game_ViewHighScore"));
			Assert.Equal(2, Game.Count(output, "Restart Game"));
			Assert.Equal(1, Game.Count(output, "Gui_Game_ScoreTxt \"0\""));
		}
	}

	[Fact]
	public void KeySSubmitsTheTestScoreAndEscapeQuits()
	{
		using (Server server = new Server())
		{
			// The short wait lets the S submission land before the list is opened; it should then
			// hold BigMan at 1340 in first place.
			string output = server.Run("key S", "wait 0.1", "tap Input_Menu_HighScore", "show", "key Escape", "show");
			Assert.Equal(1, Game.Count(output, "ScoreName01 \"BigMan\""));
			Assert.Equal(1, Game.Count(output, "ScoreAmount01 \"1340\""));
		}
	}

	[Fact]
	public void Accounts()
	{
		using (Server server = new Server())
		{
			// A second guest sign-up on the same device fails as already registered. The email
			// login succeeds only with the password given at sign-up and reports 3, the last
			// sign-up figure. The first delete succeeds, the second fails, and the user then
			// counts as unregistered.
			string output = server.Run("call SC_DataBaseKit SignUpGuest dev1 tok 100 5", "call SC_DataBaseKit SignUpGuest dev1 tok 100 5",
				"call SC_DataBaseKit CheckIfUserRegistered dev1", "call SC_DataBaseKit SignUpFacebook dev2 a@b.c ann Ann Lee fb1 tok pw url 10 3",
				"call SC_DataBaseKit LoginEmail dev2 a@b.c pw", "call SC_DataBaseKit LoginEmail dev2 a@b.c bad",
				"call SC_DataBaseKit DeleteUser dev1", "call SC_DataBaseKit DeleteUser dev1", "call SC_DataBaseKit CheckIfUserRegistered dev1");
			Assert.Contains("Event OnSignGuestToServer: True, {\"SignUpGuest\":\"True\"}", output);
			Assert.Contains("Event OnSignGuestToServer: True, {\"SignUpGuest\":\"False\",\"Error\":\"The user is already registered\"}", output);
			Assert.Equal(1, Game.Count(output, "{\"CheckIfUserRegistered\":\"True\"}"));
			Assert.Contains("Event OnSignToServer: True, {\"SignUpFacebook\":\"True\"}", output);
			Assert.Contains("Event OnEmailLoginResponse: True, 3, ", output);
			Assert.Contains("Event OnEmailLoginResponse: False, 0, Wrong email or password", output);
			Assert.Equal(1, Game.Count(output, "{\"DeleteUser\":\"True\"}"));
			Assert.Equal(1, Game.Count(output, "{\"DeleteUser\":\"False\"}"));
			Assert.Equal(1, Game.Count(output, "{\"CheckIfUserRegistered\":\"False\"}"));
		}
	}

	[Fact]
	public void Currency()
	{
		using (Server server = new Server())
		{
			// Worked figures: the guest starts at 100 and 5. Then 100+50=150, 150−30=120, 5+2=7
			// and 7−4=3. The check passes at exactly 120 and fails at 121, and the balance reports
			// 120 and 3.
			string output = server.Run("call SC_DataBaseKit SignUpGuest dev1 tok 100 5", "call SC_DataBaseKit UpdateUserCurrency dev1 50 Addition",
				"call SC_DataBaseKit UpdateUserCurrency dev1 30 Subtraction", "call SC_DataBaseKit UpdateUserRealCurrency dev1 2 Addition",
				"call SC_DataBaseKit UpdateUserRealCurrency dev1 4 Subtraction", "call SC_DataBaseKit CheckIfHaveCurrrency dev1 120",
				"call SC_DataBaseKit CheckIfHaveCurrrency dev1 121", "call SC_DataBaseKit ReturnCurrencyAmount dev1");
			Assert.Contains("Event UpdateCurrency: 150", output);
			Assert.Contains("Event UpdateCurrency: 120", output);
			Assert.Contains("Event UpdateRealCurrency: 7", output);
			Assert.Contains("Event UpdateRealCurrency: 3", output);
			Assert.Equal(1, Game.Count(output, "{\"CheckIfHaveCurrrency\":\"True\"}"));
			Assert.Equal(1, Game.Count(output, "{\"CheckIfHaveCurrrency\":\"False\"}"));
			Assert.Contains("Event CurrentBalance: 120, 3", output);
		}
	}

	[Fact]
	public void Mail()
	{
		using (Server server = new Server())
		{
			// Pulling group G1 returns only the G1 mail, id 1, with its 10.5 bet. `havePulled` is
			// False on the first pull and True on the second, so pulling marks the mail. After id
			// 1 is deleted, the pull returns an empty list.
			string output = server.Run("call SC_DataBaseKit PushMail fbA dev1 10.5 G1", "call SC_DataBaseKit PushMail fbA dev1 7 G2",
				"call SC_DataBaseKit PullMail dev1 G1", "call SC_DataBaseKit PullMail dev1 G1",
				"call SC_DataBaseKit DeleteMail dev1 1 G1", "call SC_DataBaseKit PullMail dev1 G1");
			// The invite date varies between runs, so it is matched as any text up to the next
			// comma.
			Assert.Matches("Event OnMailPulled: \\[PulledMail\\(id 1, inviterId fbA, betAmount 10.5, inviteDate [^,]+, havePulled False\\)\\]", output);
			Assert.Matches("Event OnMailPulled: \\[PulledMail\\(id 1, inviterId fbA, betAmount 10.5, inviteDate [^,]+, havePulled True\\)\\]", output);
			Assert.Contains("Event OnDeleteMail: ", output);
			Assert.Equal(1, Game.Count(output, "Event OnMailPulled: []"));
		}
	}

	[Fact]
	public void RealMoney()
	{
		using (Server server = new Server())
		{
			// A second registration with the same email fails. Login reports the 100 given at
			// registration. The card list is null until a card is inserted, after which it holds
			// that card under key 0. The deposit is expected to fail.
			string output = server.Run("call SC_DataBaseKit RegisterRealCurrencyUser r@b.c pw 100", "call SC_DataBaseKit RegisterRealCurrencyUser r@b.c pw 100",
				"call SC_DataBaseKit LoginEmail dev1 r@b.c pw", "call SC_DataBaseKit GetCreditCards r@b.c",
				"call SC_DataBaseKit InsertCreditCard r@b.c Ann_Lee 4111 123 12/30 Visa", "call SC_DataBaseKit GetCreditCards r@b.c",
				"call SC_DataBaseKit DeposeMoney dev1 0 4111 50");
			Assert.Contains("Event OnRegisterRealCurrencyUser: True, ", output);
			Assert.Contains("Event OnRegisterRealCurrencyUser: False, The email is already registered", output);
			Assert.Contains("Event OnEmailLoginResponse: True, 100, ", output);
			Assert.Contains("Event OnGetCreditCards: False, null", output);
			Assert.Contains("Event OnCreditCardInsert: True", output);
			Assert.Contains("Event OnGetCreditCards: True, {0: {CreditNumber: 4111, FullName: Ann_Lee, Email: r@b.c, CreditCVC: 123, ExpirationDate: 12/30, Type: Visa}}", output);
			Assert.Contains("Event OnDepositMoney: False", output);
		}
	}

	[Fact]
	public void WithoutAnAnswerEachCallReportsFailureAndNothingThrows()
	{
		// No server is created here, so each call meets a refused connection.
		string output = Game.Run("call SC_DataBaseKit LoginEmail dev1 a@b.c pw", "call SC_DataBaseKit UpdateUserCurrency dev1 5 Addition",
			"call SC_DataBaseKit UpdateUserRealCurrency dev1 5 Addition", "call SC_DataBaseKit ReturnCurrencyAmount dev1", "call SC_DataBaseKit PullMail dev1 G1",
			"call SC_DataBaseKit DeleteMail dev1 1 G1", "call SC_DataBaseKit RegisterRealCurrencyUser r@b.c pw 100", "call SC_DataBaseKit InsertCreditCard r@b.c A 4111 123 12/30 Visa",
			"call SC_DataBaseKit GetCreditCards r@b.c", "call SC_DataBaseKit DeposeMoney dev1 0 4111 50", "call SC_DataBaseKit SetHighScore IronDome Ann 5");
		Assert.Contains("Event OnEmailLoginResponse: False, 0, Connection refused", output);
		Assert.Contains("Event OnRegisterRealCurrencyUser: False, Connection refused", output);
		Assert.Contains("Event OnCreditCardInsert: False", output);
		Assert.Contains("Event OnGetCreditCards: False, null", output);
		Assert.Contains("Event OnDepositMoney: False", output);
		// The list asked for at start, then the score sent.
		Assert.Equal(2, Game.Count(output, "Event OnGetScoreList: False, null"));
		// A failed delete raises no event at all, unlike the other calls, which report False.
		Assert.DoesNotContain("Event OnDeleteMail", output);
		Assert.DoesNotContain("NullReferenceException", output);
	}
}
