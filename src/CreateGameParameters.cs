/*
 * Carries four values of any types in underscore-named fields, all set once through the
 * constructor.
 */
using System;

namespace MatchmakingRooms
{
	[Serializable]
	public class CreateGameParameters<T1, T2, T3, T4>
	{
		public T1 _gameId;
		public T2 _gm;
		public T3 _ot;
		public T4 _questions;

		public CreateGameParameters(T1 gameId, T2 gm, T3 ot, T4 questions)
		{
			_gameId = gameId;
			_gm = gm;
			_ot = ot;
			_questions = questions;
		}
	}
}
