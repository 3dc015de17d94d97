// Stand-in for NGUI: the text input and the toggle, holding what was typed.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public string defaultText = "";
	public int characterLimit;
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (characterLimit > 0 && mValue.Length > characterLimit) mValue = mValue.Substring(0, characterLimit);
		}
	}

	public string text
	{
		get { return value; }
		set { this.value = value; }
	}
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}
