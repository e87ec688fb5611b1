/*
 * Holds two helpers that convert strings to raw bytes and back, plus the enums the game uses for
 * login kind, menu screens, game state, host or client role and device generation.
 */
using System;

public class DefinedVars
{
	public DefinedVars ()
	{

	}
	
	public static byte[] GetBytes(string str)
	{
	    // Each char is two bytes, copied straight from the char array's memory with no text
	    // encoding, so "AB" becomes 4 bytes.
	    byte[] bytes = new byte[str.Length * sizeof(char)];
	    System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
	    return bytes;
	}

	public static string GetString(byte[] bytes)
	{
	    // Integer division halves the byte count, which reverses GetBytes: 4 bytes give 2 chars.
	    char[] chars = new char[bytes.Length / sizeof(char)];
	    System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
	    return new string(chars);
	}

	public enum UserConnection
	{
		Default,
		Guest,
		Facebook,
	}
	
	public enum MenuState
	{
		Default,
		Login,
		Lobby,
		Loading,
		InApp,
		GameMenu,
		FriendsLounge,
		Messages,
	};
	
	public enum State
	{
		Default,
		Menu,
		Game,
	}
	
	public enum UserState
	{
		Nothing,
		Client,
		Host,
	}
	
	public enum PlatformGenerations
	{
		Default,
		iPhone3,
		iPhone4,
		iPhone5,
		iPad1,
		iPad2,
		iPad3,
		iPad4,
		iPadMini1,
		GalaxyS1,
		GalaxyS2,
		GalaxyS3,
		GalaxyS4,
		GalaxyMini2,
		GalaxyMini3,
		GalaxyMini4,
	};
}
