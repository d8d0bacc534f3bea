/*
 * A Window with a label, whose text and open state are exposed as properties; setting openFlag to
 * the current state does nothing, so an open window's animation doesn't restart.
 */
using UnityEngine;

public class MessageWindow : Window
{
	public UILabel label;

	public bool openFlag
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			if(value == gameObject.activeSelf)
			{
				return;
			}
			if(value)
			{
				Open ();
			}
			else
			{
				Close ();
			}
		}
	}

	public string text
	{
		get
		{
			return label.text;
		}
		set
		{
			label.text = value;
		}
	}
}
