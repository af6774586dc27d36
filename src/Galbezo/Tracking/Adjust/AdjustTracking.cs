/*
 * Static facade over the Adjust SDK that maps the game's own event IDs to Adjust event tokens. The
 * first instance's Awake registers as Instance, persists across scenes and builds the lookup from
 * tokenMap. Every static method except trackingEnabled reads Instance, so that Awake must run
 * first. Track sends an event and can log its token and positive revenue.
 */
using UnityEngine;
using System.Collections.Generic;
using com.adjust.sdk;
using System.Text;

namespace Galbezo.Tracking.Adjust
{
	[RequireComponent(typeof(com.adjust.sdk.Adjust))]
	public class AdjustTracking : MonoBehaviour
	{
		public static AdjustTracking Instance { get; private set; }
		public bool logSentEvents = false;
		public EventTokenMap tokenMap;

		private com.adjust.sdk.Adjust adjust;
		private Dictionary<string, string> eventTokenDict;
		
		/// <summary>
		/// Forwards to the SDK's global switch and never touches Instance.
		/// </summary>
		public static bool trackingEnabled
		{
			get { return com.adjust.sdk.Adjust.isEnabled(); }
			set { com.adjust.sdk.Adjust.setEnabled(value); }
		}
		
		void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
				DontDestroyOnLoad(this.gameObject);
				adjust = GetComponent<com.adjust.sdk.Adjust>();
				eventTokenDict = this.tokenMap.GetDictionary();
			}
			else
			{
				Debug.LogError("[AdjustTracking]: Multiple instances! Destroying additional instance...");
				// Removes only this component and leaves its GameObject in place.
				Destroy(this);
			}
		}

		public static string GetEventToken(string eventId)
		{
			// An ID missing from the map throws KeyNotFoundException.
			return Instance.eventTokenDict[eventId];
		}

		public static AdjustEvent NewEvent(string eventId)
		{
			string adjustEventToken = Instance.eventTokenDict[eventId];
			return new AdjustEvent(adjustEventToken);
		}

		public static void Track(AdjustEvent theEvent)
		{
			com.adjust.sdk.Adjust.trackEvent(theEvent);

			if (Instance.logSentEvents)
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("[AdjustTracking]: Event '").Append(theEvent.eventToken).Append("' sent");

				// The null check shows revenue is nullable, and it is logged only when above zero.
				if (theEvent.revenue != null && theEvent.revenue > 0)
				{
					sb.Append(" (Revenue: ").Append(theEvent.revenue).Append(")");
				}

				Debug.Log(sb);
			}
		}
		
		public static void Track(string eventId)
		{
			Track(NewEvent(eventId));
		}
	}
}
