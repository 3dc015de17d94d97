using UnityEngine;
using System;
using System.Collections.Generic;
using PlayFab.Serialization.JsonFx;

[Serializable]
public class QuestionContainer : DataObj
{
    [JsonName("c")]
    public List<int> choiceSequence;

    /// <summary>
    /// Excluded from JSON, so questionType is not serialized under a short key like the others.
    /// </summary>
    [JsonIgnore]
	public int questionType;

    [JsonName("i")]
    public int questionId;

    public QuestionData question;

	public QuestionContainer ()
	{
	}

	public QuestionType Type
	{
		get { return questionType == 1 ? QuestionType.DisOrDat : questionType == 2 ? QuestionType.JackAttack : QuestionType.MultipleChoice; }
	}

	public QuestionData Data
	{
		get {
			// Lazily resolves the question from the local pool on first access, so only the id
			// needs to be stored and sent.
			if(question == null)
			{
				question = LocalDatabase.instance.questionFactory.FetchQuestionData(questionId);
			}
			return question;
		}
	}
}
