/*
 * Nested data shape for one ranking row: country code, points, user name and insert time.
 */
using System;

public class RankingManager
{
	public class RankList
	{
		[Serializable]
		public class Rank
		{
			public string countryCode;
			public int point;
			public string userName;
			public string insertTime;
		}
	}
}
