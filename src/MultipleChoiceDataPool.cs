/*
 * Loads tab-separated question rows from Data/Questions.txt on Awake and hands out questions
 * without repeats until the used ones are returned. Each row's id goes into the available list,
 * and GenerateQuestion moves the picked id to used. FetchQuestion builds the question with the
 * correct answer as choice 0. GetCategories lists each category once, in file order.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Google2u;

public class MultipleChoiceDataPool : MonoBehaviour
{
	public bool isLoaded;

	private List<QuestionTableRow> rows = new List<QuestionTableRow>();
	private List<int> available = new List<int>();
	private List<int> used = new List<int>();
	private System.Random random = new System.Random();

	void Awake()
	{
		OnGenerate();
	}

	public void OnGenerate()
	{
		rows.Clear();
		available.Clear();
		used.Clear();
		// The path is relative to the application's base directory; a missing file throws before
		// isLoaded is set.
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data/Questions.txt")))
		{
			string[] c = line.Split('\t');
			// Lines with fewer than ten tab-separated columns are skipped, and columns past the
			// tenth are ignored.
			if (c.Length < 10)
				continue;
			rows.Add(new QuestionTableRow(c[0], c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], c[8], c[9]));
			available.Add(rows[rows.Count - 1]._id);
		}
		isLoaded = true;
	}

	public QuestionData FetchQuestion(int id)
	{
		// A linear search by id; an unknown id gives null.
		QuestionTableRow row = rows.Find(r => r._id == id);
		if (row == null)
			return null;

		QuestionData data = new QuestionData();
		data.id = row._id;
		data.text = row._question;
		data.category = row._category;
		data.difficulty = row._difficulty;
		// The correct answer is always added first, so an answerIndex of 0 points at it.
		data.answerIndex = 0;
		data.choices = new List<ChoiceData>();
		foreach (string text in new string[] { row._correctanswer, row._answer2, row._answer3, row._answer4 })
		{
			ChoiceData choice = new ChoiceData();
			choice.text = text;
			data.choices.Add(choice);
		}
		return data;
	}

	/// <summary>
	/// An empty category or a difficulty of 0 matches any. Picked ids stay out of the pool until
	/// ReturnUsedQuestionIds; when no match is left, the used ids go back first.
	/// </summary>
	public QuestionData GenerateQuestion(string category, int difficulty)
	{
		List<int> matches = Matches(category, difficulty);
		// For example, if every "History" id is used, matches is empty, so all used ids of any
		// category go back and the search runs again.
		if (matches.Count == 0)
		{
			ReturnUsedQuestionIds();
			matches = Matches(category, difficulty);
		}
		// Still empty only when no row matches at all, such as for an unknown category.
		if (matches.Count == 0)
			return null;

		int id = matches[random.Next(matches.Count)];
		available.Remove(id);
		used.Add(id);
		return FetchQuestion(id);
	}

	private List<int> Matches(string category, int difficulty)
	{
		return available.FindAll(id =>
		{
			// Each available id is looked up in rows, so one search scans rows once per available
			// id.
			QuestionTableRow row = rows.Find(r => r._id == id);
			return (string.IsNullOrEmpty(category) || row._category == category)
				&& (difficulty == 0 || row._difficulty == difficulty);
		});
	}

	public void ReturnUsedQuestionIds()
	{
		available.AddRange(used);
		used.Clear();
	}

	public List<string> GetCategories()
	{
		List<string> categories = new List<string>();
		foreach (QuestionTableRow row in rows)
		{
			// Contains keeps categories in order of first appearance, and each check scans the
			// list built so far.
			if (!categories.Contains(row._category))
				categories.Add(row._category);
		}
		return categories;
	}
}
