/*
 * Runs the on-screen flow of a quiz match with NGUI panels: category shake, category prompt,
 * question play, the two waiting screens and results. Each Show method sets both `enabled` and
 * `alpha` on the panels it handles, so a panel can be switched on yet stay invisible until a tween
 * raises its alpha. Answer buttons are pooled objects that `CreateChoicesButtons` spawns; the
 * later choice methods read them by pool position, so it must run first. Player pictures are
 * fetched once and cached in two fields, and the back button leaves the match and loads either the
 * mystery box scene or the main menu.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameUi : MonoBehaviour
{
    [SerializeField]
    protected BattleHook battleHook;

    [SerializeField]
    protected SoundsHook soundPlayer;

    [SerializeField]
    protected UIPanel categoryPanel;

    [SerializeField]
    protected UITexture yourPic;

    [SerializeField]
    protected UITexture theirPic;

    [SerializeField]
    protected UIPanel categoryPromptPanel;

    [SerializeField]
    protected UISprite kuyaKimInCostume;

    [SerializeField]
    protected UISprite chosenCategoryIcon;

    [SerializeField]
    protected UILabel chosenCategoryLabel;

    [SerializeField]
    protected UILabel chosenCategoryShadowLabel;

    [SerializeField]
    protected SpriteRenderer backgroundOverlay;

    [SerializeField]
    protected UISprite backButton;

    [SerializeField]
    protected UIPanel waitingBlitzPanel;

    [SerializeField]
    protected UILabel yourScoreLabel;

    [SerializeField]
    protected UILabel theirScoreLabel;

    [SerializeField]
    protected UILabel yourNameCategory;

    [SerializeField]
    protected UILabel theirNameCategory;

    [SerializeField]
    protected UILabel instructionLabel;

    [SerializeField]
    protected UISprite table;

    [SerializeField]
    protected GameObject challengeBg;

    [SerializeField]
    protected UIPanel gamePanel;

    [SerializeField]
    protected UILabel currentQuestionNum;

    [SerializeField]
    protected UILabel coinsLabel;

    [SerializeField]
    protected CategoryRandomizer categoryRandomizer;

    [SerializeField]
    protected UISprite questionChoiceContainer;

    [SerializeField]
    protected UILabel question;

    [SerializeField]
    protected UISprite questionBackground;

    [SerializeField]
    protected UIGrid choicesGrid;

    [SerializeField]
    protected GameObject choiceButtonPrefab;

    [SerializeField]
    protected UIGrid choicePositionReferenceGrid;

    [SerializeField]
    protected GameObject choicePositionReference;

    [SerializeField]
    protected UIPanel resultsPanel;

    [SerializeField]
    protected GameObject wonHeader;

    [SerializeField]
    private UIPanel wonPanel;

    [SerializeField]
    private UIPanel lostPanel;

    [SerializeField]
    private UIPanel drawPanel;

    [SerializeField]
    protected UITexture yourPicResult;

    [SerializeField]
    protected UITexture theirPicResult;

    [SerializeField]
    protected UILabel yourNameResult;

    [SerializeField]
    protected UILabel theirNameResult;

    [SerializeField]
    protected UISprite yourWinner;

    [SerializeField]
    protected UISprite theirWinner;

    [SerializeField]
    protected UILabel yourScore;

    [SerializeField]
    protected UILabel theirScore;

    [SerializeField]
    protected UILabel reward;

    /// <summary>
    /// Cached player pictures. After the first non-null fetch they are reused, so later calls with
    /// a different opponent id keep the first picture.
    /// </summary>
    private Texture yourPicTexture;
    private Texture theirPicTexture;
    
    private void Start()
    {
        // Starts the label at the stored coin total. Later changes arrive through `UpdateCoins`.
        coinsLabel.text = OnlineCore.instance.userPlayerData.coins.ToString();
    }

     public void ShowCategoryPanel()
     {
        
         // Color channels run from 0 to 1, so 130/255 makes the overlay about 51% opaque.
         backgroundOverlay.color = new Color(backgroundOverlay.color.r, backgroundOverlay.color.g, backgroundOverlay.color.b, 130f / 255f);
         categoryRandomizer.ShowIdleState();
         instructionLabel.text = "SHAKE DEVICE";
         // The category screen hides the back button, unlike `ShowWaiting`, so the player cannot
         // leave during the shake.
         categoryPanel.enabled = true;
         categoryPromptPanel.enabled = false;
         gamePanel.enabled = false;
         resultsPanel.enabled = false;

         categoryPanel.alpha = 1f;
         categoryPromptPanel.alpha = 0f;
         gamePanel.alpha = 0f;
         resultsPanel.alpha = 0f;
         table.enabled = true;
         table.alpha = 1f;

         backButton.enabled = false;
         backButton.alpha = 0;
     }

     /// <summary>
     /// Coroutine: the category panel goes away at once, and the prompt content changes only after
     /// a half-second pause. The prompt panel is enabled before its content is set, but its alpha
     /// stays at the 0 left by `ShowCategoryPanel` until the fade.
     /// </summary>
     public IEnumerator ShowPromptPanel(string chosenCategory)
     {
         categoryRandomizer.Hide();
         categoryPanel.enabled = false;
         categoryPanel.alpha = 0f;
         categoryPromptPanel.enabled = true;

         yield return new WaitForSeconds(0.5f);
         // All three names come from the category string. For "science" they are sprite
         // "kim-science", sprite "logo_science" and text key "STR_SCIENCE".
         kuyaKimInCostume.spriteName = "kim-" + chosenCategory;
         chosenCategoryIcon.spriteName = "logo_" + chosenCategory;
         chosenCategoryLabel.text = Language.instance.GetString("STR_" + chosenCategory.ToUpper());
         chosenCategoryShadowLabel.text = Language.instance.GetString("STR_" + chosenCategory.ToUpper());
         // Fades the prompt in over 0.5 s. The wait after it lasts just as long, so a caller that
         // yields on this coroutine resumes only once the fade has finished.
         DOTween.To(x => categoryPromptPanel.alpha = x, 0f, 1f, 0.5f);
         yield return new WaitForSeconds(0.5f);
         yield return null;
     }

     /// <summary>
     /// Switches to the question screen. The table and back button keep whatever state an earlier
     /// screen gave them.
     /// </summary>
     public void ShowGamePanel()
     {
         backgroundOverlay.color = new Color(backgroundOverlay.color.r, backgroundOverlay.color.g, backgroundOverlay.color.b, 130f / 255f);
         categoryPanel.enabled = false;
         categoryPromptPanel.enabled = false;
         gamePanel.enabled = true;
         resultsPanel.enabled = false;

         categoryPanel.alpha = 0f;
         categoryPromptPanel.alpha = 0f;
         gamePanel.alpha = 1f;
         resultsPanel.alpha = 0f;

         categoryRandomizer.Hide();
     }

     /// <summary>
     /// Waiting screen for the blitz mode. It hides the challenge background and every main panel,
     /// then fills the `WaitingPanel` on the same object.
     /// </summary>
     public void ShowWaitingBlitz(string yourId, string opponentId, string yourName, string opponentName, int yourScore, double timeRemaining)
     {
         challengeBg.SetActive(false);
         backgroundOverlay.color = new Color(backgroundOverlay.color.r, backgroundOverlay.color.g, backgroundOverlay.color.b, 255f);
         instructionLabel.text = string.Empty;
         categoryPanel.enabled = false;
         categoryPromptPanel.enabled = false;
         gamePanel.enabled = false;
         resultsPanel.enabled = false;

         categoryPanel.alpha = 0f;
         categoryPromptPanel.alpha = 0f;
         gamePanel.alpha = 0f;
         resultsPanel.alpha = 0f;

         waitingBlitzPanel.enabled = true;
         waitingBlitzPanel.alpha = 1f;

         // `GetComponent` returns null when `WaitingPanel` is absent, so this object must carry
         // one or the next line throws.
         WaitingPanel waitingPanel = waitingBlitzPanel.GetComponent<WaitingPanel>();
         waitingPanel.yourName.text = yourName;
         waitingPanel.opponentName.text = opponentName;
         waitingPanel.yourScore.text = yourScore.ToString();
         waitingPanel.yourPic.mainTexture = FacebookHolder.UserTexture;
         // With an empty opponent id, no picture is fetched and the panel keeps whatever texture
         // it already had.
         if (opponentId != string.Empty)
         {
             waitingPanel.opponentPic.mainTexture = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(opponentId);
         }
     }

     /// <summary>
     /// Waiting screen for the other modes. It reuses the category panel with the label "Waiting"
     /// and shows the back button so the player can leave.
     /// </summary>
     public void ShowWaiting(GameMode gameMode)
     {
        challengeBg.SetActive(false);
        backgroundOverlay.color = new Color(backgroundOverlay.color.r, backgroundOverlay.color.g, backgroundOverlay.color.b, 255f);
        instructionLabel.text = "Waiting";
         categoryPanel.enabled = true;
         categoryPromptPanel.enabled = false;
         gamePanel.enabled = false;
         resultsPanel.enabled = false;

         categoryPanel.alpha = 1f;
         categoryPromptPanel.alpha = 0f;
         gamePanel.alpha = 0f;
         resultsPanel.alpha = 0f;

         // Classic matches show the randomizer in its idle pose. Any other mode hides the table as
         // well.
         if (gameMode == GameMode.Classic)
             categoryRandomizer.ShowIdleState();
         else
         {
             table.enabled = false;
             table.alpha = 0f;
         }

         backButton.enabled = true;
         backButton.alpha = 1f;
     }

     /// <summary>
     /// Shows the final scores and picks the outcome from them alone.
     /// </summary>
     public void ShowResultsPanel(GameMode gameMode, int yourScore, int theirScore, int yourTime, int theirTime, bool isValidGame)
     {
         challengeBg.SetActive(false);
         backgroundOverlay.color = new Color(backgroundOverlay.color.r, backgroundOverlay.color.g, backgroundOverlay.color.b, 130f / 255f);

         categoryRandomizer.Hide();
         this.yourScore.text = yourScore.ToString();
         this.theirScore.text = theirScore.ToString();
         

         // Outcome codes passed on: 1 means you won, 0 means you lost, 2 means a draw. Scores of 5
         // and 5 give 2.
         if (yourScore > theirScore)
             UpdateResultsHeader(1, gameMode);
         else if (yourScore < theirScore)
             UpdateResultsHeader(0, gameMode);
         else
             UpdateResultsHeader(2, gameMode);

         categoryPanel.enabled = false;
         categoryPromptPanel.enabled = false;
         gamePanel.enabled = false;
         // The blitz waiting panel is cleared here because the results can follow that screen
         // directly.
         waitingBlitzPanel.enabled = false;
         resultsPanel.enabled = true;

         waitingBlitzPanel.alpha = 0f;
         categoryPanel.alpha = 0f;
         categoryPromptPanel.alpha = 0f;
         gamePanel.alpha = 0f;
         resultsPanel.alpha = 1f;
     }

    /// <summary>
    /// Spawns four position markers named "0" to "3" and four answer buttons, then lets both grids
    /// lay them out. Each call spawns four more of each, and the loops below that use the pool's
    /// Count cover every spawned button.
    /// </summary>
    public void CreateChoicesButtons()
    {
        for (int i = 0; i < 4; i++)
        {
            Transform choice = PoolManager.Pools["ChoicePositionRefPool"].Spawn(choicePositionReference).GetComponent<Transform>();
            choice.name = i.ToString();
        }
        choicePositionReferenceGrid.Reposition();

        for (int i = 0; i < 4; i++)
        {
            PoolManager.Pools["ChoicesPool"].Spawn(choiceButtonPrefab);
        }
        choicesGrid.Reposition();
    }

    public void ShowChallengeBackground()
    {
        challengeBg.SetActive(true);
    }

    public void UpdateCurrentQuestionNum(int value, int numOfQuestions)
    {
        // Shows progress as "value/total", so 3 and 10 give "3/10".
        currentQuestionNum.text = value + "/" + numOfQuestions;
    }

    /// <summary>
    /// Coroutine that counts the label down toward `newValue`. Each frame moves `coins` the
    /// fraction `deltaTime*4` of the remaining gap. Example from 100 to 80 at a 0.016 s frame: t =
    /// 0.064, so coins = 100 - 20*0.064 = 98.72, and the label reads "98".
    /// </summary>
    public IEnumerator UpdateCoins(int prevValue, int newValue)
    {
        float startingValue = prevValue;
        float endingValue = newValue;
        Debug.Log("UpdateCoins: " + prevValue + " " + newValue);
        float coins = startingValue;
        // A negative target just shows "0" with no animation.
        if (endingValue < 0f)
        {
            coinsLabel.text = "0";
        }
        else
        {
            // Runs only while the floored value is above the target, so an equal or higher
            // `newValue` leaves the label untouched. Lerp clamps t at 1, so a long frame jumps
            // straight to the target.
            while (Mathf.FloorToInt(coins) > ((int)endingValue))
            {
                coins = Mathf.Lerp(coins, endingValue, UnityEngine.Time.deltaTime * 4);
               coinsLabel.text = Mathf.FloorToInt(coins).ToString();
                yield return null;
                Debug.Log("update-coins");
            }
        }
        yield return null;
    }

    /// <summary>
    /// Each question type has its own pair of frame and background sprites. A type not listed keeps
    /// the previous sprites, but the text is still replaced.
    /// </summary>
    public void UpdateQuestion(QuestionContainer questionContainer)
    {
        if (questionContainer.Type == QuestionType.MultipleChoice)
        {
            questionChoiceContainer.spriteName = "hud01";
            questionBackground.spriteName = "question01";
        }
        else if (questionContainer.Type == QuestionType.JackAttack)
        {
            questionChoiceContainer.spriteName = "hud02";
            questionBackground.spriteName = "question02";
        }
        else if (questionContainer.Type == QuestionType.DisOrDat)
        {
            questionChoiceContainer.spriteName = "hud03";
            questionBackground.spriteName = "question03";
        }

        question.text = questionContainer.Data.text;
    }

    /// <summary>
    /// Fills one pooled button per choice in the data. Buttons past the choice count keep their
    /// earlier text and state.
    /// </summary>
    public void UpdateChoices(QuestionContainer questionContainer)
    {
        for (int i = 0; i < questionContainer.Data.choices.Count; i++)
        {
            string choice = string.Empty;
            // JackAttack choices appear in data order. Other types map through `choiceSequence`,
            // so with [2,0,3,1] button 0 shows data choice 2.
            if (questionContainer.Type == QuestionType.JackAttack)
            {
                choice = questionContainer.Data.choices[i].text;
            }
            else
            {
                choice = questionContainer.Data.choices[questionContainer.choiceSequence[i]].text;
            }

            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().ShowEnabledState();
            UpdateChoiceLook(questionContainer, i);
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().UpdateText(choice);
            // `ChoiceIndex` is the display position `i`, not the data index. This matches the pool
            // index that `DisableUnchosenChoiceButtons` compares against.
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().ChoiceIndex = i;
        }
    }

    /// <summary>
    /// Sets the visual style of the button at pool position `index` by question type. Other types
    /// leave its look unchanged.
    /// </summary>
    public void UpdateChoiceLook(QuestionContainer questionContainer, int index)
    {
        if (questionContainer.Type == QuestionType.MultipleChoice)
        {
            PoolManager.Pools["ChoicesPool"][index].GetComponent<ChoiceButton>().ChangeLookForNormal();
        }
        else if (questionContainer.Type == QuestionType.JackAttack)
        {
            PoolManager.Pools["ChoicesPool"][index].GetComponent<ChoiceButton>().ChangeLookForShuffle();
        }
        else if (questionContainer.Type == QuestionType.DisOrDat)
        {
            PoolManager.Pools["ChoicesPool"][index].GetComponent<ChoiceButton>().ChangeLookForSwipe();
        }
    }

    /// <summary>
    /// Clears the question and resets the first four pooled buttons, so `CreateChoicesButtons` must
    /// already have spawned at least four.
    /// </summary>
    public void ResetQuestionAndChoices()
    {
        question.text = string.Empty;

        for (int i = 0; i < 4; i++)
        {
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().ShowEnabledState();
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().UpdateText(string.Empty);
        }
    }
    public void hidePromptPanel()
    {
          categoryPromptPanel.enabled = false;
          categoryPromptPanel.alpha = 0f;      
    }

    public void UpdateTotalScore(int playerAScore, int playerBScore)
    {
        yourScoreLabel.text = playerAScore.ToString();
        theirScoreLabel.text = playerBScore.ToString();
    }

    /// <summary>
    /// The category screen shows full names. The results screen keeps only the text before the
    /// first space, so "Ana Cruz" becomes "Ana".
    /// </summary>
    public void UpdatePlayerNames(string yourName, string theirName, bool isCategoryPanel)
    {
        if (isCategoryPanel)
        {
            yourNameCategory.text = yourName;
            theirNameCategory.text = theirName;
        }
        else
        {
            int yourSpace = yourName.IndexOf(" ");
            int theirSpace = theirName.IndexOf(" ");
            yourNameResult.text = yourSpace >= 0 ? yourName.Substring(0, yourSpace) : yourName;
            theirNameResult.text = theirSpace >= 0 ? theirName.Substring(0, theirSpace) : theirName;
        }
    }

    /// <summary>
    /// Fetches each picture only while its cache field is null, then assigns both to either the
    /// category pair or the result pair of textures.
    /// </summary>
    public void UpdatePlayerPics(string yourPlayerId, string opponentPlayerId, bool isCategoryPanel)
    {
        if (yourPicTexture == null)
            yourPicTexture = FacebookHolder.UserTexture;
        if (theirPicTexture == null)
            theirPicTexture = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(opponentPlayerId);
        
        if (isCategoryPanel)
        {
            yourPic.mainTexture = yourPicTexture;
            theirPic.mainTexture = theirPicTexture;
        }
        else
        {
            yourPicResult.mainTexture = yourPicTexture;
            theirPicResult.mainTexture = theirPicTexture;
        }
    }



    /// <summary>
    /// Takes the outcome codes from `ShowResultsPanel`: 1 win, 0 loss, anything else reaches the
    /// draw branch. Each branch turns on its own won, lost or draw panel by alpha and reads a coin
    /// reward setting chosen by mode.
    /// </summary>
    private void UpdateResultsHeader(int isWinner, GameMode gameMode)
    {
        if (isWinner == 1)
        {
            soundPlayer.SFXWinGameSound();
            yourWinner.alpha = 1f;
            theirWinner.alpha = 0f;
            wonHeader.SetActive(true);
            wonPanel.alpha = 1f;

            if (gameMode == GameMode.Classic)
            {
                reward.text = Settings.instance.GetInt("coinreward_normal_win").ToString();
            }
            else
            {
                reward.text = Settings.instance.GetInt("coinreward_challenge_win").ToString();
            }
        }
        else if (isWinner == 0)
        {
            soundPlayer.SFXLoseGameSound();
            yourWinner.alpha = 0f;
            theirWinner.alpha = 1f;
            wonHeader.SetActive(false);
            lostPanel.alpha = 1f;

            if (gameMode == GameMode.Classic)
            {
                reward.text = Settings.instance.GetInt("coinreward_normal_lost").ToString();
            }
            else
            {
                reward.text = Settings.instance.GetInt("coinreward_challenge_lost").ToString();
            }
        }
        else
        {
            // The draw branch plays the win sound too, and hides both winner markers.
            soundPlayer.SFXWinGameSound();
            yourWinner.alpha = 0f;
            theirWinner.alpha = 0f;
            wonHeader.SetActive(false);
            drawPanel.alpha = 1f;

            // Only code 2 reads a draw reward. Any other code in this branch shows a reward of
            // "0".
            if (isWinner == 2)
            {
                if (gameMode == GameMode.Classic)
                {
                    reward.text = Settings.instance.GetInt("coinreward_normal_draw").ToString();
                }
                else
                {
                    reward.text = Settings.instance.GetInt("coinreward_challenge_draw").ToString();
                }
            }
            else
            {
                reward.text = "0";
            }
        }
    }

    /// <summary>
    /// Leaves the match and refreshes player data before loading the next scene.
    /// </summary>
    public void BackButtonHandler()
    {
        // Both values are read before leaving the game, so the scene choice uses the stored counts
        // as they stand at this moment.
        int gamesPlayed = PlayerPrefs.GetInt("GamesPlayed");
        bool isMysteryBoxClaimed = PlayerPrefsExtensions.GetBool(null, "MysteryBoxClaimed");
        
        OnlineCore.instance.multiplayer.LeaveGame();
        OnlineCore.instance.authenticationCore.FetchPlayerData();

        // Loads the mystery box scene when the games played are a multiple of the setting and the
        // box is unclaimed. With a setting of 5, counts 0, 5 and 10 qualify but 7 does not.
        if (gamesPlayed % Settings.instance.GetInt("games_before_mystery_box") == 0 && !isMysteryBoxClaimed)
        {
            Application.LoadLevel(Settings.instance.mysteryBoxScene);
        }
        else
        {
            Application.LoadLevel(Settings.instance.mainMenuScene);
        }
    }

    /// <summary>
    /// Greys out every pooled button except the one at `chosenIndex`, which is the display position
    /// given to `ChoiceIndex`.
    /// </summary>
    public void DisableUnchosenChoiceButtons(int chosenIndex)
    {
        for (int i = 0; i < PoolManager.Pools["ChoicesPool"].Count; i++)
            if (chosenIndex != i)
                PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().ShowDisabledState();
    }

    /// <summary>
    /// Turns every pooled button face down or face up together.
    /// </summary>
    public void FlipChoiceButtons(bool isFaceDown)
    {
        for (int i = 0; i < PoolManager.Pools["ChoicesPool"].Count; i++)
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().Flip(isFaceDown);
    }

    public void DisableClickFunctionOfChoiceButtons()
    {
        for (int i = 0; i < PoolManager.Pools["ChoicesPool"].Count; i++)
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().DisableClickFunction();
    }

    public void EnableClickFunctionOfChoiceButtons()
    {
        for (int i = 0; i < PoolManager.Pools["ChoicesPool"].Count; i++)
            PoolManager.Pools["ChoicesPool"][i].GetComponent<ChoiceButton>().EnableClickFunction();
    }

    /// <summary>
    /// Puts each button at world y = -1.2 and z = 0 while keeping its x. `RepositionButtonsOnGrid`
    /// brings them back into the grid layout.
    /// </summary>
    public void PlaceChoiceButtonsOnScreenBottom()
    {
        for (int i = 0; i < PoolManager.Pools["ChoicesPool"].Count; i++)
            PoolManager.Pools["ChoicesPool"][i].transform.position =
                new Vector3(PoolManager.Pools["ChoicesPool"][i].position.x, -1.2f, 0f);
    }

    public void RepositionButtonsOnGrid()
    {
        choicesGrid.Reposition();
    }

    /// <summary>
    /// Formats milliseconds as minutes, seconds and two digits of the remainder. The division by
    /// 1000 is on integers, so `temp` holds whole seconds.
    /// </summary>
    private String ConvertIntToTimeString(int givenMilliseconds)
    {
        float temp = givenMilliseconds / 1000;

        float minutes = temp / 60;
        float seconds = temp % 60;
        float millisecondsRemaining = givenMilliseconds % 1000;

        // Example, 75430 ms: temp = 75, minutes = 1.25, seconds = 15, remainder = 430. The format
        // pads each to two digits, giving "01:15".
        string minString = String.Format("{0:00}:{1:00}", minutes, seconds);
        // Appending "0" keeps the string at two or more characters. The truncation below then
        // keeps the first two digits, so 430 gives "4300", then "43", and the result is
        // "01:15:43".
        string milliSecString = millisecondsRemaining.ToString() + "0";

        if (milliSecString.Length > 2)
            milliSecString = milliSecString.Substring(0, 2);

        return minString + ":" + milliSecString;
    }
}

/// <summary>
/// Holds the blitz waiting screen's widgets. The fields are public so `GameUi.ShowWaitingBlitz` can
/// write names, score and pictures into them directly.
/// </summary>
public class WaitingPanel : MonoBehaviour
{
    [SerializeField] public UILabel yourName;
    [SerializeField] public UILabel opponentName;
    [SerializeField] public UITexture yourPic;
    [SerializeField] public UITexture opponentPic;
    [SerializeField] public UILabel yourScore;
    [SerializeField] public CountDownHelper countdown;
}
