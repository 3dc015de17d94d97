/*
 * Holds one row of a question table: the constructor receives every cell as a string and turns it
 * into typed public fields. Numeric and boolean cells are parsed, and a failed parse is logged to
 * the Unity console while the field keeps its default value. Text cells are trimmed. The row is
 * read back as strings either by column position, through the indexer and GetStringDataByIndex, or
 * by column name, through GetStringData. ToString lists all columns in one string.
 */
namespace Google2u
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using UnityEngine;
	
	[Serializable]
	public class QuestionTableRow : IGoogle2uRow
	{
		public int _id;
		public string _question;
		public string _correctanswer;
		public bool _pinoy;
		public string _answer2;
		public string _answer3;
		public string _answer4;
		public string _category;
		public int _difficulty;
		public string _language;

		private static Dictionary<string, int> _s2uIdMap;

		public QuestionTableRow(string __GOOGLEFU_ID, string __id, string __question, string __correctanswer, string __pinoy, string __answer2, string __answer3, string __answer4, string __category, string __difficulty, string __language)
		{
			{
				int pi;
				// NumberStyles.Any with the invariant culture lets padded or grouped text such as
				// " 1,000 " parse to 1000. On failure the error is logged, _id keeps 0, and
				// construction carries on.
				if (int.TryParse(__id, NumberStyles.Any, CultureInfo.InvariantCulture, out pi)) {
					_id = pi;
				} else {
					Debug.LogError("Failed To Convert _id string: " + __id + " to int");
				}
			}

			// Every string argument is trimmed before it is stored, so it must be non-null.
			_question = __question.Trim ();
			_correctanswer = __correctanswer.Trim ();
			{
				bool pi;
				// Boolean.TryParse accepts only true or false text, in any letter case. A cell
				// such as 1 or yes is logged and leaves _pinoy false.
				if (Boolean.TryParse(__pinoy, out pi)) {
					_pinoy = pi;
				} else {
					Debug.LogError("Failed To Convert _pinoy string: " + __pinoy + " to bool");
				}
			}

			_answer2 = __answer2.Trim ();
			_answer3 = __answer3.Trim ();
			_answer4 = __answer4.Trim ();
			_category = __category.Trim ();
			{
				int pi;
				// Parsed the same way as _id; an unparsable cell leaves the difficulty at 0.
				if (int.TryParse(__difficulty, NumberStyles.Any, CultureInfo.InvariantCulture, out pi)) {
					_difficulty = pi;
				} else {
					Debug.LogError("Failed To Convert _difficulty string: " + __difficulty + " to int");
				}
			}

			_language = __language.Trim ();
		}

		/// <summary>
		/// Matches the ten indexes 0 to 9 handled by GetStringDataByIndex.
		/// </summary>
		public int Length
		{
			get
			{
				return 10;
			}
		}

		public string this [int i]
		{
			get
			{
				return GetStringDataByIndex(i);
			}
		}

		/// <summary>
		/// Indexes follow the order in which the fields are declared. Any index outside 0 to 9
		/// falls through the switch and yields an empty string instead of throwing. For example,
		/// index 3 yields True or False from the bool.
		/// </summary>
		public string GetStringDataByIndex(int index)
		{
			string _returnvalue = string.Empty;
			switch (index)
			{
			case 0:
				_returnvalue = _id.ToString();
				break;
			case 1:
				_returnvalue = _question.ToString();
				break;
			case 2:
				_returnvalue = _correctanswer.ToString();
				break;
			case 3:
				_returnvalue = _pinoy.ToString();
				break;
			case 4:
				_returnvalue = _answer2.ToString();
				break;
			case 5:
				_returnvalue = _answer3.ToString();
				break;
			case 6:
				_returnvalue = _answer4.ToString();
				break;
			case 7:
				_returnvalue = _category.ToString();
				break;
			case 8:
				_returnvalue = _difficulty.ToString();
				break;
			case 9:
				_returnvalue = _language.ToString();
				break;
			}
			return _returnvalue;
		}

		/// <summary>
		/// Column ids are matched exactly and case-sensitively against lowercase names without
		/// underscores, so an id such as Question yields an empty string.
		/// </summary>
		public string GetStringData(string colID)
		{
			string _returnvalue = string.Empty;
			switch (colID)
			{
			case @"id":
				_returnvalue = _id.ToString();
				break;
			case @"question":
				_returnvalue = _question.ToString();
				break;
			case @"correctanswer":
				_returnvalue = _correctanswer.ToString();
				break;
			case @"pinoy":
				_returnvalue = _pinoy.ToString();
				break;
			case @"answer2":
				_returnvalue = _answer2.ToString();
				break;
			case @"answer3":
				_returnvalue = _answer3.ToString();
				break;
			case @"answer4":
				_returnvalue = _answer4.ToString();
				break;
			case @"category":
				_returnvalue = _category.ToString();
				break;
			case @"difficulty":
				_returnvalue = _difficulty.ToString();
				break;
			case @"language":
				_returnvalue = _language.ToString();
				break;
			}
			return _returnvalue;
		}

		/// <summary>
		/// Each column becomes a brace-wrapped name and value followed by a space, for example {id
		/// : 5} {question : ...}, so the result ends with a trailing space.
		/// </summary>
		public override string ToString()
		{
			string str = string.Empty;
			str += "{id : " + _id.ToString() + "} ";
			str += "{question : " + _question.ToString() + "} ";
			str += "{correctanswer : " + _correctanswer.ToString() + "} ";
			str += "{pinoy : " + _pinoy.ToString() + "} ";
			str += "{answer2 : " + _answer2.ToString() + "} ";
			str += "{answer3 : " + _answer3.ToString() + "} ";
			str += "{answer4 : " + _answer4.ToString() + "} ";
			str += "{category : " + _category.ToString() + "} ";
			str += "{difficulty : " + _difficulty.ToString() + "} ";
			str += "{language : " + _language.ToString() + "} ";
			return str;
		}
	}
}
