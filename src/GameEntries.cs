/*
 * Fills a match row from BattleData, either as an active match or, through the Completed labels,
 * as a finished one. Each setter stores the game ID. A click later sends that ID up the hierarchy,
 * where GameHolder can turn it into a join request. Pictures are fetched once by player ID and are
 * not updated if they load later.
 */
using UnityEngine;

public class GameEntries : MonoBehaviour 
	// holds the matches... either created by yuo or your fb friends
{
	public UILabel NameEntry;
	public UILabel Score1;
	public UILabel Score2;
	public UILabel ScoreLabel;
	public UILabel RoundLabel;
	public UILabel LeftHoursLabel;
	public UITexture PlayerImage;

	public UILabel TheirNameEntry;
	public UILabel TheirScore1;
	public UILabel TheirScore2;
	public UILabel TheirScoreLabel;
	public UILabel TheirRoundLabel;
	public UILabel TheirLeftHoursLabel;
	public UITexture TheirPlayerImage;

	public UILabel CompletedNameEntry;
	public UILabel CompletedScore1;
	public UILabel CompletedScore2;
	public UILabel CompletedScoreLabel;
	public UILabel CompletedRoundLabel;
	public UILabel CompletedLeftHoursLabel;
	public UILabel CompletedGameStatus;

	public UITexture CompletedPlayerImage;
	public UITexture CompletedPlayerImageExp;
	public UITexture CompletedPlayerImageBlitz;
	public UITexture CompletedPlayerImageBlitzExp;

	[SerializeField]
	public Color colorWon;

	[SerializeField]
	public Color colorLost;

	[SerializeField]
	public Color colorDefault;


    /// <summary>
    /// Set by whichever setter ran last, and empty until one has run.
    /// </summary>
    private string gameID;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Scores are always written. Names, status and time are written only when OpponentData exists,
	/// otherwise those labels keep their previous text.
	/// </summary>
	public void setUserGamesData(BattleData data) 
	{

        gameID = data.gameId;

		Score1.text = data.YourScore.ToString();
		Score2.text = data.TheirScore.ToString();
	
		if (data.OpponentData != null)
		{ 
            NameEntry.text = data.OpponentData.DisplayName;
            TheirNameEntry.text = data.OpponentData.DisplayName;

			RoundLabel.text = data.StatusString;
            TheirRoundLabel.text = data.StatusString;

            LeftHoursLabel.text = data.StatusTime;
            TheirLeftHoursLabel.text = data.StatusTime;

		}

		if (data.OpponentData != null)
		{

			TheirPlayerImage.mainTexture = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(data.OpponentData.playerId);

		   
			PlayerImage.mainTexture = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(data.OpponentData.playerId);
		}
    }

	/// <summary>
	/// Completed variant: one fetched texture is shared by all four image slots. The name stays
	/// unchanged when OpponentData is null.
	/// </summary>
	public void setCompletedGamesEntries(BattleData data) 
	{
        gameID = data.gameId;

		CompletedScore1.text = data.YourScore.ToString();
		CompletedScore2.text = data.TheirScore.ToString();


		CompletedRoundLabel.text = data.StatusString;



		CompletedGameStatus.text = data.FinishedGameStatus;
     
        if (data.OpponentData != null)
        {
            CompletedNameEntry.text = data.OpponentData.DisplayName;

			Texture tex = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(data.OpponentData.playerId);
			CompletedPlayerImage.mainTexture = tex;
			CompletedPlayerImageExp.mainTexture = tex;
			CompletedPlayerImageBlitz.mainTexture = tex;
			CompletedPlayerImageBlitzExp.mainTexture = tex;
        }

    }


    /// <summary>
    /// Unity delivers this to OnPopulateGameEntries on this object and its ancestors.
    /// </summary>
    public void OnClickGameEntries()
    {
        SendMessageUpwards("OnPopulateGameEntries", gameID);
    }
}
