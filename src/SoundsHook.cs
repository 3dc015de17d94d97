using UnityEngine;

/// <summary>
/// The engine stand-in has no audio, so each sound is only logged.
/// </summary>
public class SoundsHook : MonoBehaviour
{
	public void SFXWinGameSound() { Play("win"); }
	public void SFXLoseGameSound() { Play("lose"); }
	public void SFXMysteryBox() { Play("mysterybox"); }
	public void SFXClickSound() { Play("click"); }
	public void SFXNinjaSlashSound() { Play("ninjaslash"); }
	public void SFXNinjaChopSound() { Play("ninjachop"); }

	private void Play(string clip)
	{
		Debug.Log("SFX " + clip);
	}
}
