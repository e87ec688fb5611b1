using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Sharing and the Facebook kit, through the Facebook stand-in.
/// </summary>
public class FacebookTests
{
	[Fact]
	public void ShareSignsInFirstThenPostsTheScore()
	{
		using (Server server = new Server())
		{
			// WonRound ends at 400 points, so both expected feed lines carry that score, and the
			// single login line must come before the first of them.
			string output = server.Run(Game.After(Game.WonRound, "tap Input_Game_Share", "key A"));
			Assert.Single(Regex.Matches(output, "^FB.Login: ", RegexOptions.Multiline));
			Assert.Equal(2, Regex.Matches(output, "^FB.Feed: My score: 400 \\|", RegexOptions.Multiline).Count);
			Assert.True(output.IndexOf("FB.Login: ") < output.IndexOf("FB.Feed: "));
		}
	}

	[Fact]
	public void TheKitSignsInInvitesAndReadsTheUsersGraph()
	{
		Dictionary<string, string> user = new Dictionary<string, string> { { "FACEBOOK_USER_ID", "42" }, { "FACEBOOK_USER_NAME", "Ann" } };
		// GetMeGraph and GetMyPictureGraph first run before Login, so the me-graph event reports
		// null and the picture event is printed only once, after the sign-in.
		string output = Game.Run(user, "call FacebookKit GetMeGraph", "call FacebookKit GetMyPictureGraph", "call FacebookKit InviteFriends", "call FacebookKit Login email",
			"call FacebookKit GetMeGraph", "call FacebookKit GetMyPictureGraph", "call FacebookKit GetProfilePictureUrl", "call SC_GuiManager PostToFacebookFeed");
		Assert.Contains("FB: platform IOSFacebook ready", output);
		Assert.Contains("Event OnMeGraphCallBack: null", output);
		Assert.DoesNotContain("NullReferenceException", output);
		Assert.Single(Regex.Matches(output, "^Event OnPictureProfileGraphCallBack: ", RegexOptions.Multiline));
		Assert.Contains("Event OnFriendsInviteCallBack: False, {\"request\":\"1\"}", output);
		Assert.Contains("FB: game hidden, Time.timeScale 0", output);
		Assert.Contains("FB: game shown, Time.timeScale 1", output);
		Assert.Contains("Event OnLoginCallBack: True, 42", output);
		Assert.Contains("Event OnMeGraphCallBack: {id: 42, name: Ann}", output);
		Assert.Contains("Event OnPictureProfileGraphCallBack: https://pictures.example/42.jpg", output);
		Assert.Contains("FacebookKit.GetProfilePictureUrl = https://pictures.example/42.jpg", output);
		// Exactly one feed post without a score is expected, from the last call,
		// PostToFacebookFeed.
		Assert.Single(Regex.Matches(output, "^FB.Feed: (?!My score)", RegexOptions.Multiline));
	}
}
