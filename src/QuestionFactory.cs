/*
 * Builds question containers from a serialized MultipleChoiceDataPool. GenerateQuestions calls
 * GenerateQuestion once per slot, each drawing data from the pool, shuffling four choice positions
 * and picking a weighted question type; the pool's ReturnUsedQuestionIds then runs once.
 * FetchQuestionData looks questions up by id in the same pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PlayFab.Serialization.JsonFx;

public class QuestionFactory : MonoBehaviour
{
	const float percentageNormal = 1.0f;
    const float percentageJackAttack = 0.0f;
    const float percentageDisOrDat = 0.0f;

    private Randomizator3000.Item<string>[] lista;

    [SerializeField]
	private MultipleChoiceDataPool pool;

	public QuestionFactory ()
	{
	}

	public void OnGenerate ()
	{
		pool.OnGenerate();
	}

	public List<QuestionContainer> FetchQuestions(List<QuestionContainer> questions)
	{
		return questions;
	}

	public QuestionData FetchQuestionData(int id)
	{
		return pool.FetchQuestion(id);
	}

	public List<QuestionContainer> GenerateQuestions(int size)
	{
		List<QuestionContainer> tmp = new List<QuestionContainer>();

		for (int i = 0; i < size; i++) {
			tmp.Add(GenerateQuestion(string.Empty));
		}

		pool.ReturnUsedQuestionIds ();

		return tmp;
	}

	public QuestionContainer GenerateQuestion(string category)
	{
		QuestionContainer q = new QuestionContainer();

		QuestionData data = pool.GenerateQuestion(category, 0);

		// Seeding with text length makes the order identical for questions whose texts share a
		// length.
		UnityEngine.Random.seed = data.text.Length;
		List<int> seq = new List<int> ();
		for (int j = 0; j < 4; j++) {
			seq.Add (j);
		}

		// A comparer returning -1 or 1 at random shuffles positions 0 to 3.
		seq.Sort(delegate(int x, int y) {
			return UnityEngine.Random.Range(0f, 1f) < 0.5f ? -1 : 1;
		});

		q.choiceSequence = seq;
        q.questionType = RandomQuestionType();
        q.questionId = data.id;

        return q;
	}

	private int RandomQuestionType()
    {
        // The weighted list is built only on the first call and cached, so the three Settings
        // weights are read once; picked values 0, 1 and 2 become questionType, which
        // QuestionContainer.Type maps to MultipleChoice, DisOrDat and JackAttack.
        if (lista == null)
        {
            lista = new Randomizator3000.Item<string>[3];
            lista[0] = new Randomizator3000.Item<string>();
            lista[0].weight = Settings.instance.GetInt("questionpercent_normal");
            lista[0].value = "0";

            lista[1] = new Randomizator3000.Item<string>();
            lista[1].weight = Settings.instance.GetInt("questionpercent_ninja");
            lista[1].value = "1";

            lista[2] = new Randomizator3000.Item<string>();
            lista[2].weight = Settings.instance.GetInt("questionpercent_shuffle");
            lista[2].value = "2";
        }

        return Int32.Parse(Randomizator3000.PickOne(lista));
    }
}
