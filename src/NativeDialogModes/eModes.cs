namespace NativeDialogModes
{
	/// <summary>
	/// These determine the mode that the dialogs will be displayed in
	/// when using iOS 6 and above.
	/// </summary>
	public enum eModes
	{
		/// <summary>
		/// This is basically the IOS 5 and below mode of displaying the Story Dialog
		/// </summary>
		WEBVIEW_DIALOG_MODE,
		
		/// <summary>
		/// When running iOS 6 and above, this will use the new feature that allows an applicaiton to slide into the
		/// Share Dialog, and then slide back to the application when the user cancels or completes the dialog.
		/// 
		/// If the user is running something below 6.0, this will fall back on the old WEBVIEW_DIALOG_MODE.
		/// </summary>
		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
