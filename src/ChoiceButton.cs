/*
 * Drives one choice button through its visual states. The Show…State methods set the check and
 * cross marks, whether the NGUI button takes clicks, and the tint together. The ChangeLook methods
 * pick a sprite and label color per mode. Clicks and swipes both report the choice index and label
 * text to the GameLogic object, differing only in the last flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChoiceButton : MonoBehaviour
{

	[SerializeField]
	protected UILabel label;

	[SerializeField]
	protected UISprite check;

	[SerializeField]
	protected UISprite cross;

	[SerializeField]
	protected List <Color> labelColors;




	private int choiceIndex;
	public int ChoiceIndex
	{
		get
		{
			return choiceIndex;
		}
		set
		{
			choiceIndex = value;
		}
	}

    private List<string> spriteNames;

	// Use this for initialization
	void Start () 
	{

	}

	/// <summary>
	/// The check shows and the cross hides. The button stops taking clicks, and the first UISprite
	/// found on this object or its children is tinted white.
	/// </summary>
	public void ShowCorrectState()
	{
		check.alpha = 1.0f;
		cross.alpha = 0.0f;
		this.GetComponent<UIButton> ().isEnabled = false;
		GetComponentInChildren<UISprite> ().color = Color.white;
	}

	public void ShowWrongState()
	{
		check.alpha = 0.0f;
		cross.alpha = 1.0f;
		this.GetComponent<UIButton> ().isEnabled = false;
		GetComponentInChildren<UISprite> ().color = Color.white;
	}

	public void ShowEnabledState()
	{
		check.alpha = 0.0f;
		cross.alpha = 0.0f;
		this.GetComponent<UIButton> ().isEnabled = true;
		GetComponentInChildren<UISprite> ().color = Color.white;
	}

	/// <summary>
	/// Only this state changes the label color, so later Show calls leave it gray until a
	/// ChangeLook method sets a color again.
	/// </summary>
	public void ShowDisabledState()
	{
		label.color = Color.gray;
		check.alpha = 0.0f;
		cross.alpha = 0.0f;
		this.GetComponent<UIButton> ().isEnabled = false;
		GetComponentInChildren<UISprite> ().color = Color.gray;
	}

	public void UpdateText(string text)
	{
		GetComponentInChildren<UILabel>().text = text;
	}

	/// <summary>
	/// labelColors needs at least three entries, because the three look methods read indices 0, 1
	/// and 2.
	/// </summary>
	public void ChangeLookForNormal()
	{
		label.color = labelColors [0];
		this.GetComponent<UIButton> ().normalSprite = "btn01";
	}

	public void ChangeLookForShuffle()
	{
		label.color = labelColors [1];
		this.GetComponent<UIButton> ().normalSprite = "btn02";
	}

	public void ChangeLookForSwipe()
	{
		label.color = labelColors [2];
		this.GetComponent<UIButton> ().normalSprite = "btn03";
	}

	/// <summary>
	/// Only alpha changes, so the text stays set and is still what OnClick and OnSwipe report.
	/// </summary>
	public void Flip(bool isFaceDown)
	{
		if (isFaceDown) 
		{
			label.alpha = 0.0f;
		} 
		else 
		{
			label.alpha = 1.0f;
		}
	}

	public void DisableClickFunction()
	{
		GetComponent<UIButton>().isEnabled = false;
	}

	public void EnableClickFunction()
	{
		GetComponent<UIButton>().isEnabled = true;
	}

	//Called by NGUI
	void OnClick ()
	{
		GameObject.Find ("GameLogic").GetComponent<GameLogic> ().OnChoiceButtonInteraction(
			choiceIndex,
			GetComponentInChildren<UILabel>().text,
			true);
	}

	//Called by SwipeToChoose-script
	public void OnSwipe ()
	{
		GameObject.Find ("GameLogic").GetComponent<GameLogic> ().OnChoiceButtonInteraction (
			choiceIndex,
			GetComponentInChildren<UILabel>().text,
			false);
	}
}
