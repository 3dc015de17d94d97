/*
 * Debug keys for the local question data. Releasing A waits for the multiple-choice pool to load,
 * generates, then logs one generated question's choices in stored order and then in shuffled
 * order. Releasing B logs one question fetched by the inspector index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocalDatabaseDebugLogic : MonoBehaviour
{
	void Start() 
	{

	}

	void Update() 
	{
		if (Input.GetKeyUp(KeyCode.A)) 
		{
			StartCoroutine(CoRun());
		}
		if (Input.GetKeyUp(KeyCode.B)) 
		{
			// Fetches by trivia2Fetch. The logging below reads choices 0 to 3 directly, so it
			// needs at least four choices.
			var question = LocalDatabase.instance.multipleChoiceDataPool.FetchQuestion(trivia2Fetch);
			if (question != null) 
			{
				Debug.Log("Question : " + question.text);
				Debug.Log("Question C1: " + question.choices[0].text);
				Debug.Log("Question C2: " + question.choices[1].text);
				Debug.Log("Question C3: " + question.choices[2].text);
				Debug.Log("Question C4: " + question.choices[3].text);
				Debug.Log("Question Answer: " + question.choices[question.answerIndex].text);	
			}
		}
	}	

	IEnumerator CoRun() 
	{
		while (!LocalDatabase.instance.multipleChoiceDataPool.isLoaded) 
		{
			yield return null;
		}
		// Generation waits until the pool reports loaded, and one frame passes before questions
		// are built from it.
		LocalDatabase.instance.multipleChoiceDataPool.OnGenerate();
		yield return null;
		var container = LocalDatabase.instance.questionFactory.GenerateQuestions(12);
		var question = container[0];
		if (question != null) 
		{
			for (int i = 0; i < 4; ++i) 
			{
				var choice = question.Data.choices[i].text;
				Debug.Log("Choice " + i + " : " + choice);	
			}
			for (int i = 0; i < 4; ++i) 
			{
				// choiceSequence maps slot i to a stored choice index, so this loop prints the
				// choices in that mapped order.
				var choice = question.Data.choices[question.choiceSequence[i]].text;
				Debug.Log("Choice " + i + " : " + choice);	
			}
		}
		yield return null;
	}

	public int trivia2Fetch;
}
