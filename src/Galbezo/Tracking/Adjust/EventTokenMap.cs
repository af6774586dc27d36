/*
 * Asset of ID-to-token pairs that GetDictionary turns into the lookup used by AdjustTracking.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Galbezo.Tracking.Adjust
{
	public class EventTokenMap : ScriptableObject
	{
		[System.Serializable]
		public class MappedEventToken
		{
			public string id;
			public string adjustEventToken;
		}
		
		public MappedEventToken[] eventTokens;

		public Dictionary<string, string> GetDictionary()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();

			for (int i = 0; i < eventTokens.Length; i++)
			{
				// Assigning through the indexer means a duplicate ID keeps its last token instead
				// of throwing.
				dictionary[eventTokens[i].id] = eventTokens[i].adjustEventToken;
			}

			return dictionary;
		}
	}
}
