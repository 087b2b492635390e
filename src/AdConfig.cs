/*
 * Holds process-wide ad settings for three networks. The static constructor turns ads on and
 * creates one empty settings object per network, so readers such as AdColonyController never get a
 * null section. The sections themselves can't be replaced, but their properties are open for
 * filling in.
 */
using System.Collections.Generic;

public static class AdConfig
{
	public class TalmevelConfig
	{
		public class TalmevelAwards
		{
			public string Id { get; set; }

			public string Currency { get; set; }

			/// <summary>
			/// Kept as a string, not a number; any parsing is left to the reader.
			/// </summary>
			public string Value { get; set; }
		}

		public string AppId { get; set; }

		public string BaseUrl { get; set; }

		public string Property { get; set; }

		public List<AdConfig.TalmevelConfig.TalmevelAwards> Awards { get; set; }

		public TalmevelConfig()
		{
			// Starts as an empty list, so code can add to or loop over it without a null check.
			this.Awards = new List<AdConfig.TalmevelConfig.TalmevelAwards>();
		}
	}

	public class AdColonyConfig
	{
		public string AppId { get; set; }

		public string ZoneId { get; set; }
	}

	public class TapJoyConfig
	{
		public string SdkKey { get; set; }

		public string LaunchPlacement { get; set; }

		public string WinBattlePlacement { get; set; }

		public string LoseBattlePlacement { get; set; }

		public string OfferWallPlacement { get; set; }
	}

	public static bool Enabled { get; set; }

	public static AdConfig.TalmevelConfig Talmevel { get; private set; }

	public static AdConfig.AdColonyConfig AdColony { get; private set; }

	public static AdConfig.TapJoyConfig TapJoy { get; private set; }

	static AdConfig()
	{
		AdConfig.Enabled = true;
		AdConfig.Talmevel = new AdConfig.TalmevelConfig();
		AdConfig.AdColony = new AdConfig.AdColonyConfig();
		AdConfig.TapJoy = new AdConfig.TapJoyConfig();
	}
}
