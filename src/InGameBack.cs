/*
 * Asks for confirmation when the back button is pressed and forfeits the game through GameLogic
 * only if the player chooses the exit button.
 */
using UnityEngine;
using Elnovex;

public class InGameBack : MonoBehaviour {
	[SerializeField]
	private GameLogic logic;

	public void OnBackButtonCallback()
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowConfirmationPopup(
			"Do you wish to quit the game. Doing so would forfeit all game progress.", "Exit Game", "Cancel", "Exit", OnButtonCallback);
	}

    private void OnButtonCallback(int idx)
    {	
        // Index 1 matches "Exit", which is passed after "Cancel"; any other index leaves the game
        // running.
        if (idx == 1)
        {
			logic.ForfeitGame();
        }
    }
}
