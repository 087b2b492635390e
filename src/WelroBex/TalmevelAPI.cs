/*
 * Static ad interface keyed by zone strings: callers register callbacks, initialize with a server
 * URL and app ID, load a zone with string variables, then show it. Every method body shown is
 * empty, so no calls take effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace WelroBex
{
	public class TalmevelAPI
	{
		/// <summary>
		/// Callback slots shared process-wide; no shown code assigns or invokes them, so each stays
		/// null.
		/// </summary>
		private static OnStarted _OnStarted;
		private static OnAdReady _OnAdReady;
		private static OnAdUnavailable _OnAdUnavailable;
		private static OnAdRewardConfirmation _OnAdRewardConfirmation;
		private static OnAdClosed _OnAdClosed;

		public static void SetOnStartedDelegate (OnStarted d)
		{
		}
		
		public static void SetOnAdReadyDelegate (OnAdReady d)
		{
		}
		
		public static void SetOnAdClosedDelegate (OnAdClosed d)
		{
		}
		
		public static void SetOnAdUnavailableDelegate (OnAdUnavailable d)
		{
		}
		
		public static void SetOnAdRewardConfirmationDelegate (OnAdRewardConfirmation d)
		{
		}
		
		public static void Initialize (string serverURL, string appID)
		{	
		}

		public static void Load (string zone, IDictionary<string, string> vars)
		{	
		}

		public static void Show (string zone)
		{
		}
		
		public delegate void OnStarted (string statusText);
		
		public delegate void OnAdReady (string zone);
		
		public delegate void OnAdUnavailable (string zone, string reason);
		
		public delegate void OnAdRewardConfirmation (string zone);
		
		public delegate void OnAdClosed (string zone);
	}
}
