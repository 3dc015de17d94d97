/*
 * Handles two powerups, HalfIt and ExtraTry, which cost 10 coins each and can each be used once
 * until ResetUsage. Using either one charges GameLogic, animates the coin counter through GameUi
 * and disables both buttons. ResetUsage clears both flags and turns the buttons back on only if
 * the player can still afford 10 coins.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupsLogic : MonoBehaviour {
	[SerializeField] protected GameLogic gameLogic;
	[SerializeField] protected GameUi gameUi;
	[SerializeField] protected UIButton halfItButton;
	[SerializeField] protected UIButton extraTryButton;
	[SerializeField] protected GameObject halfItButtonCoin;
	[SerializeField] protected GameObject extraTryButtonCoin;

	private bool isHalfItActivated;
	private bool isExtraTryActivated;

	// Use this for initialization
	void Start () {
		// Buttons start disabled when the player has fewer than 10 coins.
		if (gameLogic.Coins < 10) {
			DeactivatePowerupButtons();
		}
	}

	public void ActivateHalfItPowerup ()
	{
		if(!isHalfItActivated && gameLogic.Coins >= 10){
			AchvIncrementingHook.IncreaseUseHalfItAchv();
			gameLogic.SendHalfItEvent();
			isHalfItActivated = true;
			DeactivatePowerupButtons();
			DecreaseCoins();

			if(gameLogic.Coins < 10){
				DeactivatePowerupButtons();
			}

			//perform half it
			List<int> randomizedList = new List<int>{0, 1, 2, 3};
			// Removing the correct index leaves the three wrong choices, and the random comparer
			// shuffles them. The first two are then disabled, e.g. answer 2 leaves {0,1,3}, which
			// may shuffle to {3,0,1}, so choices 3 and 0 are greyed out.
			randomizedList.Remove(gameLogic.answerIndex);

			randomizedList.Sort(
				delegate(int x, int y) {
					return Random.value < 0.5f ? -1 : 1;
				}
				);

			for(int i = 0; i < 2; ++i)
			{
				// Indices address pooled choice buttons in ChoicesPool order, so that order must
				// match the numbering of answerIndex.
				PathologicalGames.PoolManager.Pools["ChoicesPool"][randomizedList[i]].GetComponent<ChoiceButton>().ShowDisabledState();
			}
		}else{
		}
	}

	public void ActivateExtryTryPowerup ()
	{
		if(!isExtraTryActivated && gameLogic.Coins >= 10){
			AchvIncrementingHook.IncreaseUseExtraTryAchv();
			gameLogic.SendExtraTryEvent();
			isExtraTryActivated = true;
			DeactivatePowerupButtons();
			DecreaseCoins();

			if(gameLogic.Coins < 10){
				DeactivatePowerupButtons();
			}
		}else{
		}
	}

	public void ResetUsage(){
		isHalfItActivated = false;
		isExtraTryActivated = false;

		if(gameLogic.Coins >= 10){
			ActivatePowerupButtons();
		}
	}

	public void ActivatePowerupButtons(){
		halfItButton.isEnabled = true;
		extraTryButton.isEnabled = true;
		halfItButtonCoin.SetActive(true);
		extraTryButtonCoin.SetActive(true);
	}

	private void DeactivatePowerupButtons(){
		halfItButton.isEnabled = false;
		extraTryButton.isEnabled = false;
		halfItButtonCoin.SetActive(false);
		extraTryButtonCoin.SetActive(false);
	}

	private void DecreaseCoins(){
		// The animation receives the old and new totals before the field is decremented, e.g. 25
		// coins animates from 25 to 15, and then Coins becomes 15.
		StartCoroutine(gameUi.UpdateCoins(gameLogic.Coins, gameLogic.Coins - 10));
		gameLogic.Coins-=10;
	}

	/// <summary>
	/// The setter lets other code clear or set the ExtraTry flag directly, bypassing the coin
	/// check.
	/// </summary>
	public bool IsExtraTryActivated {
		get {
			return this.isExtraTryActivated;
		}
		set {
			isExtraTryActivated = value;
		}
	}
}
