/*
 * Plain data holder for a player's device id, contact, name, picture, login and password details.
 * The parameterless constructor leaves every field null; the other copies its nine arguments into
 * the fields one to one.
 */
using UnityEngine;

public class UserInfo
{
	public string	 deviceUniqueIdentifier;
	public string 	 email;
	public string 	 userName;
	public string 	 firstName;
	public string 	 lastName;
	public string 	 pictureUrl;
	public string	 facebookId;
	public string	 facebookAccessToken;
	public string 	 password;
	
	public UserInfo ()
	{

	}
	
	/// <summary>
	/// All nine parameters are strings, so passing two in swapped order still compiles; the order
	/// must match the assignments below.
	/// </summary>
	public UserInfo (string 	  _DeviceUniqueIdentifier,
		         	 string 	  _Email, 
					 string 	  _UserName, 
					 string 	  _FirstName, 
					 string 	  _LastName, 
					 string 	  _PictureUrl, 
					 string		  _FacebookId,
					 string 	  _FacebookAccessToken,
					 string 	  _Password)
	{
		deviceUniqueIdentifier = _DeviceUniqueIdentifier;
		email                  = _Email;
		userName               = _UserName;
		firstName              = _FirstName;
		lastName               = _LastName;
		pictureUrl             = _PictureUrl;
		facebookId             = _FacebookId;
		facebookAccessToken	   = _FacebookAccessToken;
		password               = _Password;
		
	}
}
