// Stand-in for the GUI plug-in (EZGUI), which is not in the project: the text, sprite and button
// controls the scripts use. They keep what the scripts set; the host taps the buttons.

using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string Text { get; set; } = string.Empty;
}

public class PackedSprite : MonoBehaviour
{
	internal string animation;

	public void PlayAnim(string _Name)
	{
		animation = _Name;
	}
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		TAP,
	}

	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIButton : MonoBehaviour
{
	EZInputDelegate inputDelegate;

	public void AddInputDelegate(EZInputDelegate _Delegate)
	{
		inputDelegate += _Delegate;
	}

	internal virtual void Tap()
	{
		POINTER_INFO ptr = new POINTER_INFO { evt = POINTER_INFO.INPUT_EVENT.TAP };
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
	}
}

/// <summary>
/// A tap hands the current state to the delegates, then moves to the next state.
/// </summary>
public class UIStateToggleBtn : UIButton
{
	internal string[] states = new string[0];
	int state;

	public string StateName { get { return states[state]; } }

	internal override void Tap()
	{
		base.Tap();
		state = (state + 1) % states.Length;
	}
}
