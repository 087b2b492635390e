/*
 * Loads the game's configuration texts, in property-list XML and JSON, and turns them into typed
 * settings held on one shared instance. The texts come from streaming assets, from Unity
 * Resources, or from SecurePlayerPrefs. For the prefs-backed files, ParseData.LoadDefaultConfig is
 * called first whenever the key is absent. Every plist passes through LoadPlistFile and
 * ParseXmlNode, which yield nested dictionaries, lists and strings that the Read methods then cast
 * and parse. ReadConfigs runs the readers in an order that matters, because campaign battles are
 * attached to the stories built by the campaign reader.
 */
#pragma warning disable 0414 // remove false warnings of unused vars

using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System.Linq;
using System.ComponentModel;
using SimpleJSON;
using UnityEngine;

public class ConfigsReader {

	private const int DeckChangeLevelThreshold = 4;

	private const string PathToAudioMappingConfig = "Audio/AnimationSounds.plist";

	/// <summary>
	/// Plist key of the start cut-scene phrase list, read both from battle entries and from a
	/// campaign's Details.
	/// </summary>
	private const string StartCutSceneKey = "StartCutScene";

	/// <summary>
	/// Key of the end cut-scene phrase list; in Details it is used only when StartCutScene is
	/// absent.
	/// </summary>
	private const string EndCutScene = "EndCutScene";

	/// <summary>
	/// Created lazily by Instance and then reused for the rest of the process.
	/// </summary>
	private static ConfigsReader _instance;

	/// <summary>
	/// Names handed out by GetListOfTestScenarios; ReadTestConfiguration turns a name into the path
	/// Tests/&lt;name&gt;.plist under streaming assets.
	/// </summary>
	private readonly List<string> TestScenariosList = new List<string>
		{
			"A Current Test",
			"A Fast Win",
			"Demo Deck",
			"Full Board",
			"Megaforce Rangers",
			"MightyMorphin-others",
			"Morphin Rangers",
			"OldDemoDeck",
			"Samurai Rangers",
			"Samurai-Special Gear",
			"Samurai-Zords",
			"Super Megaforce MZ",
			"Super Megaforce Rangers",
			"Villains Maximise",
			"Villains Spawners",
			"Villains"
		};

	/// <summary>
	/// Filled by ReadGameDefaults from the TurnTimeouts array; values are appended, so each further
	/// ReadConfigs call adds another copy of the list.
	/// </summary>
	public readonly List<int> TurnTimeouts = new List<int>();

	/// <summary>
	/// Map from card name to unmorphed name, null until the first GetUnmorphName call loads
	/// RangerUnmorph.plist.
	/// </summary>
	private Dictionary<string, string> _unmorphData;
	
	/// <summary>
	/// Private, so that Instance is the only way to obtain the object.
	/// </summary>
	private ConfigsReader()
	{
	}

	public static ConfigsReader Instance
	{
		get
		{
			// The first access builds the object and later accesses return the same one, so every
			// caller shares the loaded data.
			if (_instance == null)
			{
				_instance = new ConfigsReader();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// These five values stay zero until ReadGameDefaults has run.
	/// </summary>
	public int MaximumLevel { get; private set; } 

	public int LevelUpRegionWinCount { get; private set; }

	public int GoldRatingDefault { get; private set; }

	public int PlayerStartLife { get; private set; }

	public int GoldSharingReward { get; private set; }

	/// <summary>
	/// Rebuilt from scratch by ReadCampaignConfig, then extended with battles by
	/// ReadCampaignBattlesConfig.
	/// </summary>
	public StoriesData StoriesData { get; private set; }

	/// <summary>
	/// Replaced by a new instance on every ReadStoreConfig call.
	/// </summary>
	public StoreData StoreData { get; private set; }

	/// <summary>
	/// Runs every reader once; call it before reading the properties above.
	/// </summary>
	public void ReadConfigs()
	{
		ReadGameDefaults();
		// Must precede ReadCampaignBattlesConfig, which indexes StoriesData.Stories and cannot
		// work before this has filled it.
		ReadCampaignConfig();
		ReadCampaignBattlesConfig();
		ReadStoreConfig();
		ReadAdvertConfig();
		ReadLocalizationConfig();
	}

	private string LoadConfigFromStreamingAssets(string configName)
	{
		// Streaming assets sit in a plain folder on some platforms and behind a URL on others,
		// which decides the branch below.
		string path = Path.Combine(Application.streamingAssetsPath, configName);
		string data = string.Empty;
		if (path.Contains("://"))
		{
			// A path containing :// is fetched with WWW, and the empty loop blocks the calling
			// thread until the request reports done, so the method stays synchronous.
			WWW webReader = new WWW(path);
			do
			{
			}
			while (!webReader.isDone);
			data = webReader.text;
		}
		else
		{
			// For a plain file path a missing file throws here rather than returning empty text.
			data = File.ReadAllText(path);
		}
		return data;
	}

	private string LoadConfigFromResources(string parhToResource)
	{
		GameLogger.Log("Start load animation config " + parhToResource);
		
		// Resources.Load takes a path relative to a Resources folder, normally without the file
		// extension; a missing asset gives null, which is passed on to the caller.
		TextAsset resource = Resources.Load<TextAsset>(parhToResource);
		if (resource == null)
		{
			return null;
		}
		
		string data = resource.text;
		GameLogger.Log("Loading animation config " + parhToResource + " was success!");
		return data;
	}

	private string LoadConfigFromPersistentPath(string configName)
	{
		// The whole config text is stored with the config's file name as key, e.g.
		// "Campaigns.plist".
		return SecurePlayerPrefs.GetString(configName);
	}

	private XmlDocument LoadPlistFile(string configXml)
	{
		XmlReaderSettings settings = new XmlReaderSettings();
		// Property lists normally begin with a DOCTYPE line, which the reader would reject if DTDs
		// were prohibited.
		settings.ProhibitDtd = false;
		// With no resolver, the external DTD that the DOCTYPE names is not fetched.
		settings.XmlResolver = null;

		TextReader stringReader = new StringReader(configXml);
		XmlReader xmlReader = XmlReader.Create(stringReader, settings);

		XmlDocument xmlDocument = new XmlDocument();
		// Malformed XML throws here; the method never returns null.
		xmlDocument.Load(xmlReader);

		return xmlDocument;
	}

	private Dictionary<string, object> DictionaryFromPlist(XmlDocument xmlDocument)
	{
		// A plist holds one top-level dict under its root element, and only that dict is read; a
		// root holding an array instead has no such child and fails.
		return ParseXmlNode(xmlDocument.DocumentElement["dict"]);
	}

	/// <summary>
	/// Reads a plist dict recursively: dict becomes Dictionary&lt;string, object&gt;, array becomes
	/// List&lt;object&gt;, and any other value element becomes its inner text, so numbers stay
	/// strings and an empty element such as a boolean tag becomes an empty string.
	/// </summary>
	private Dictionary<string, object> ParseXmlNode(XmlNode node)
	{
		Dictionary<string, object> resultDic = new Dictionary<string, object>();

		int count = node.ChildNodes.Count;
		// Children are taken as key/value pairs, two at a time. An even-index child that is not a
		// key is skipped with the node after it, and any extra node, such as an XML comment,
		// shifts the pairing.
		for (int i = 0; i < count; i = i + 2)
		{
			XmlNode childNode = node.ChildNodes[i];
			if (childNode.Name.Equals("key"))
			{
				// A key that is the last child has no value node after it, and the lookup below
				// fails.
				XmlNode nextChildNode = node.ChildNodes[i + 1];
				string key = childNode.InnerText;
				object valueObject;
				if (nextChildNode.Name.Equals("array"))
				{
					List<object> newList = new List<object>();
					// Array items are only dicts or scalars: a dict is parsed recursively, while a
					// nested array collapses into the joined text of its items.
					foreach (XmlNode itemNode in nextChildNode.ChildNodes)
					{
						object item = null;
						if (itemNode.Name.Equals("dict"))
						{
							item = ParseXmlNode(itemNode);
						}
						else
						{
							item = itemNode.InnerText;
						}
						
						newList.Add(item);
					}
					valueObject = newList;
				}
				else if (nextChildNode.Name.Equals("dict"))
				{
					valueObject = ParseXmlNode(nextChildNode);
				}
				else
				{
					valueObject = nextChildNode.InnerText;
				}

				// A key repeated within the same dict throws ArgumentException.
				resultDic.Add(key, valueObject);
			}
		}

		return resultDic;
	}

	private void ReadGameDefaults()
	{
		// GameDefaults.plist itself is required; only its individual keys fall back to defaults.
		string readerContent = LoadConfigFromStreamingAssets("GameDefaults.plist");
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	

		Dictionary<string, object> contentDictionary = DictionaryFromPlist(xmlDocument);

		// Each setting takes a fixed default when its key is missing (10, 100, 20, 95 and 50 in
		// order), otherwise int.Parse of its string value, so a non-numeric entry throws
		// FormatException.
		LevelUpRegionWinCount = !contentDictionary.ContainsKey("LevelUpRegionWinCount") ? 10 : int.Parse((string)contentDictionary["LevelUpRegionWinCount"]);
		GoldRatingDefault = !contentDictionary.ContainsKey("GoldRatingDefault") ? 100 : int.Parse((string)contentDictionary["GoldRatingDefault"]);
		PlayerStartLife = !contentDictionary.ContainsKey("PlayerStartLife") ? 20 : int.Parse((string)contentDictionary["PlayerStartLife"]);
		MaximumLevel = !contentDictionary.ContainsKey("MaximumLevel") ? 95 : int.Parse((string)contentDictionary["MaximumLevel"]);
        GoldSharingReward = !contentDictionary.ContainsKey("GoldSharingReward") ? 50 : int.Parse((string)contentDictionary["GoldSharingReward"]);

		// A missing TurnTimeouts key yields an empty list; otherwise each item must be an integer
		// string, e.g. items "30" and "60" append 30 and 60.
		List<object> inputList = !contentDictionary.ContainsKey("TurnTimeouts") ? new List<object>() : (List<object>)contentDictionary["TurnTimeouts"];
		List<int> convertList = inputList.ConvertAll(input => int.Parse((string)input));
		TurnTimeouts.AddRange(convertList);
	}

	/// <summary>
	/// Reads any plist under streaming assets and returns the raw nested dictionary for the caller
	/// to interpret.
	/// </summary>
	public Dictionary<string, object> ReadAnimationConfig(string pathToAnimationConfig)
	{
		string readerContent = LoadConfigFromStreamingAssets(pathToAnimationConfig);
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		return DictionaryFromPlist(xmlDocument);
	}
	
	/// <summary>
	/// Returns null when the Resources asset does not exist; parse errors still throw.
	/// </summary>
	public Dictionary<string, object> ReadAnimationConfigFromResources(string pathToAnimationConfig)
	{
		string readerContent = LoadConfigFromResources(pathToAnimationConfig);
		if (readerContent == null)
		{
			return null;
		}
		
		XmlDocument xmlDocument = LoadPlistFile(readerContent);
		if (xmlDocument == null)
		{
			return null;
		}
		
		return DictionaryFromPlist(xmlDocument);
	}

	/// <summary>
	/// Every top-level value must be a plain string; a nested dict or array throws
	/// InvalidCastException in the loop.
	/// </summary>
	public Dictionary<string, string> ReadAudioMappingConfig()
	{
		string readerContent = LoadConfigFromStreamingAssets(PathToAudioMappingConfig);
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> contentDictionary = DictionaryFromPlist(xmlDocument);
		Dictionary<string, string> result = new Dictionary<string, string>();
		foreach (var element in contentDictionary)
		{
			result.Add(element.Key, (string)element.Value);
		}

		return result;
	}

	public Dictionary<string, object> ReadTestConfiguration(string confName)
	{
		// E.g. confName "Full Board" reads Tests/Full Board.plist from streaming assets.
		string pathToConfig = "Tests/" + confName + ".plist";
		string readerContent = LoadConfigFromStreamingAssets(pathToConfig);
		XmlDocument xmlDocument = LoadPlistFile(readerContent);
		return DictionaryFromPlist(xmlDocument);
	}

	public List<string> GetListOfTestScenarios()
	{
		// Returns a copy, so callers cannot change the list held here.
		return new List<string>(TestScenariosList);
	}
	
	public CardDeck GetAIDeck(Series faction, CampaignRegion campaignRegion, int levelNumber)
	{
		return null;
	}

	public List<string> GetStarterDeck(string fileName)
	{
		// E.g. fileName "Demo" gives StarterDecks/Demo.plist, which must hold a Deck array of card
		// names.
		string pathToConfig = string.Format("StarterDecks/{0}.plist", fileName);
		string readerContent = LoadConfigFromStreamingAssets(pathToConfig);
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> contentDictionary = DictionaryFromPlist(xmlDocument);
		// A missing Deck key throws KeyNotFoundException, and array items that were dicts fail the
		// string cast.
		List<object> deck = (List<object>)contentDictionary["Deck"];
		return deck.ConvertAll(input => (string)input);
	}

	public string GetUnmorphName(string cardName)
	{
		// The map is loaded once and kept, so later calls only look up the name.
		if (_unmorphData == null)
		{
			const string fileName = "RangerUnmorph.plist";
			string content = LoadConfigFromStreamingAssets(fileName);
			XmlDocument xmlDocument = LoadPlistFile(content);
			Dictionary<string, object> data = DictionaryFromPlist(xmlDocument);
			// Every value in RangerUnmorph.plist must be a string, or the cast throws while the
			// cache is still null, and the next call tries the load again.
			_unmorphData = data.ToDictionary(pair => pair.Key, pair => (string) pair.Value);
		}

		if(_unmorphData.ContainsKey(cardName))
		{
			return _unmorphData[cardName];
		}

		// Unknown card names give null rather than throwing.
		return null;
	}

	public void ReadCampaignConfig()
	{
		// A fresh StoriesData replaces any earlier one, so stories are not duplicated across
		// calls.
		StoriesData = new StoriesData();

		// This check-then-read pattern repeats for every persistent config: when the key is
		// missing, ParseData.LoadDefaultConfig is called, and the text is then read back from
		// SecurePlayerPrefs under the same name.
		if (!SecurePlayerPrefs.HasKey("Campaigns.plist"))
		{
			ParseData.LoadDefaultConfig("Campaigns.plist", false);
		}

		string readerContent = LoadConfigFromPersistentPath("Campaigns.plist");
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> configDictionary = DictionaryFromPlist(xmlDocument);
		// Stories is required; a missing key throws.
		Dictionary<string, object> storiesDic = configDictionary["Stories"] as Dictionary<string, object>;

		// One-based story number, used to build the node-list keys for mission positions.
		int storyCounter = 1;
		foreach (var story in storiesDic)
		{
			Dictionary<string, object> storyData = story.Value as Dictionary<string, object>;
			StoryData curStoryData = new StoryData();
			// title is required on every story; StoryCutScene and StoryUnlock are optional.
			curStoryData.StoryTitle = storyData["title"].ToString();
			if (storyData.ContainsKey("StoryCutScene"))
			{
				List<object> storyCutscenePhrases = storyData["StoryCutScene"] as List<object>;
				curStoryData.StoryCutScenesList = GetCutSceneList(storyCutscenePhrases);
			}

			if (storyData.ContainsKey("StoryUnlock"))
			{
				// When StoryUnlock is present, both whenToUnlock and UnlockCutScene must be
				// present too.
				Dictionary<string, object> storyUnlockInfo = storyData["StoryUnlock"] as Dictionary<string, object>;
				string unlockCondition = storyUnlockInfo["whenToUnlock"].ToString();
				List<object> unlockCutscenePhrases = storyUnlockInfo["UnlockCutScene"] as List<object>;
				
				curStoryData.SetStoryUnlock(unlockCondition);
				curStoryData.UnlockCutScenesList = GetCutSceneList(unlockCutscenePhrases);
			}
			
			Dictionary<string, object> campaignsDic = storyData["Campaigns"] as Dictionary<string, object>;
			// Campaign keys are looked up by number rather than enumerated, so a dict with N
			// entries must hold Campaign1 to CampaignN; a gap throws KeyNotFoundException.
			for (int campaignCounter = 0; campaignCounter < campaignsDic.Count; campaignCounter++)
			{
				int campaignNumber = campaignCounter + 1;
				// campaign numbering starts from "1" not "0"
				Dictionary<string, object> campaignDic =
					campaignsDic["Campaign" + campaignNumber] as Dictionary<string, object>;

				// Details is required, but when it holds something other than a dict the campaign
				// is left out of the story.
				Dictionary<string, object> detailsDic = campaignDic["Details"] as Dictionary<string, object>;
				if (detailsDic != null)
				{
					// The Details cut-scenes are keyed by the zero-based campaignCounter, while
					// mission positions use the one-based campaignNumber; e.g. the first campaign
					// of story 2 gets key 0 and node list Campaign2_1.
					CampaignData campaignData = new CampaignData
					{
						CampaignKey = detailsDic["campaignKey"].ToString(),
						CampaignTitle = detailsDic["campaignTitle"].ToString(),
						MapWidth = int.Parse(detailsDic["mapWidth"].ToString()),
						CampaignDetailsCutSceneDic = GetDetailsCutScenesDic(campaignCounter, detailsDic),
						BattleStartScenesDic = GetBattlesCutScenesDic(campaignDic, CutSceneType.StartCutScene),
						BattleEndScenesDic = GetBattlesCutScenesDic(campaignDic, CutSceneType.EndCutScene),
						MissionsList = GetMissionsList(campaignDic),
						MissionPositionsList = GetListOfMissionPositions(storyCounter, campaignNumber)
					};

					if (detailsDic.ContainsKey("restrictedCardTypes"))
					{
						List<object> restrictedCardTypes = detailsDic["restrictedCardTypes"] as List<object>;
						List<CardType> cardTypes = new List<CardType>();
						// Names that CardDatabase maps to Unknown are dropped, e.g. two names of
						// which one is unrecognised leave a single restricted type.
						foreach (string typeName in restrictedCardTypes)
						{
							CardType cardType = CardDatabase.GetCardTypeByString(typeName);
							if (cardType != CardType.Unknown)
								cardTypes.Add(cardType);
						}
						
						campaignData.RestrictedCardTypes.AddRange(cardTypes);
						// restrictedCardFeedback is required whenever restrictedCardTypes exists.
						campaignData.RestrictedCardTypesFeedback = detailsDic["restrictedCardFeedback"].ToString();
					}
					
					curStoryData.CampaignsDatas.Add(campaignData);
				}
			} //EndFor

			// Stories are appended in the enumeration order of the Stories dict, and
			// ReadCampaignBattlesConfig matches its own stories to these by position.
			StoriesData.Stories.Add(curStoryData);
			storyCounter++;
		}
	}

	/// <summary>
	/// Builds one CampaignMissionData for each numbered key of a campaign dict; the campaign's
	/// other entries are not read here.
	/// </summary>
	private List<CampaignMissionData> GetMissionsList(Dictionary<string, object> campaignDic)
	{
		List<CampaignMissionData> resultMissionList = new List<CampaignMissionData>();
		
		// campaign numbering starts from "1" not "0"
		for (int missionCounter = 1; missionCounter < campaignDic.Count; missionCounter++)
		{
			// Missions are keyed "1", "2" and so on, and the loop runs from 1 to Count - 1,
			// leaving room for one non-mission entry such as Details. E.g. Details plus missions 1
			// to 3 gives Count 4 and reads missions 1 to 3; any further non-mission key makes the
			// loop ask for a missing number and throw.
			Dictionary<string, object> missionDic = campaignDic[missionCounter.ToString()] as Dictionary<string, object>;

			// tutData stays null unless the mission has a Tutorial block, and the fallback below
			// then supplies an empty TutorialCampaignData. A mission value that is not a dict
			// makes the method return null for the whole campaign.
			TutorialCampaignData tutData = null;
			if (missionDic == null)
				return null;

			if (missionDic.ContainsKey("Tutorial"))
			{
				Dictionary<string, object> tutorialData = missionDic["Tutorial"] as Dictionary<string, object>;
				// actionSequence is required inside Tutorial, and each of its items must be a
				// dict.
				List<object> actionSequenceDataList = tutorialData["actionSequence"] as List<object>;
				List<TutorialCampaignData.ActionOfSequence> actionSequenceList =
					new List<TutorialCampaignData.ActionOfSequence>();

				for (int i = 0; i < actionSequenceDataList.Count; i++)
				{
					Dictionary<string, object> actionOfSequenceDic =
						actionSequenceDataList[i] as Dictionary<string, object>;

					// Flags are true only for the exact text Yes; missing text fields become empty
					// strings and a missing PointsLeft becomes 0.
					TutorialCampaignData.ActionOfSequence action = new TutorialCampaignData.ActionOfSequence
						{
							Speech = 
							!actionOfSequenceDic.ContainsKey("speech") ? 
							string.Empty : 
							actionOfSequenceDic["speech"].ToString(),
							Side = 
							!actionOfSequenceDic.ContainsKey("side") ? 
							string.Empty : 
							actionOfSequenceDic["side"].ToString(),
							LifeOpponent = 
							actionOfSequenceDic.ContainsKey("LifeOpponent") && 
							actionOfSequenceDic["LifeOpponent"].ToString() == "Yes",
							DeckOpponent =
							actionOfSequenceDic.ContainsKey("DeckOpponent") && 
							actionOfSequenceDic["DeckOpponent"].ToString() == "Yes",
							PlayerTurn =
							actionOfSequenceDic.ContainsKey("PlayerTurn") && 
							actionOfSequenceDic["PlayerTurn"].ToString() == "Yes",
							Hand =
							!actionOfSequenceDic.ContainsKey("Hand") ? 
							string.Empty : 
							actionOfSequenceDic["Hand"].ToString(),
							PointsLeft = 
							!actionOfSequenceDic.ContainsKey("PointsLeft") ? 
							0 : 
							Convert.ToInt32(actionOfSequenceDic["PointsLeft"]),
							ActionButton =
							actionOfSequenceDic.ContainsKey("ActionButton") && 
							actionOfSequenceDic["ActionButton"].ToString() == "Yes",
							AITurn =
							actionOfSequenceDic.ContainsKey("AITurn") && 
							actionOfSequenceDic["AITurn"].ToString() == "Yes",
							ActionDeck =
							actionOfSequenceDic.ContainsKey("ActionDeck") && 
							actionOfSequenceDic["ActionDeck"].ToString() == "Yes",
							Board =
							!actionOfSequenceDic.ContainsKey("Board") ? 
							string.Empty : 
							actionOfSequenceDic["Board"].ToString(),
							IgnoreNextPower =
							actionOfSequenceDic.ContainsKey("IgnoreNextPower") && 
							actionOfSequenceDic["IgnoreNextPower"].ToString() == "Yes",
							Sound =
							!actionOfSequenceDic.ContainsKey("sound") ? 
							string.Empty : 
							actionOfSequenceDic["sound"].ToString()
						};

					actionSequenceList.Add(action);
				}

				// All four image and title keys are required once Tutorial exists.
				tutData = new TutorialCampaignData
					{
						VillainImage = tutorialData["villainImage"].ToString(),
						VillainTitle = tutorialData["villainTitle"].ToString(),
						RangerImage = tutorialData["rangerImage"].ToString(),
						RangerTitle = tutorialData["rangerTitle"].ToString(),
						ActionSequence = actionSequenceList
					};
			}

			// Optional fields default to 0 or an empty string; the numeric ones go through
			// Convert.ToInt32, so a non-numeric string throws FormatException.
			CampaignMissionData missionData = new CampaignMissionData
			{
				TutorialMode =
					!missionDic.ContainsKey("TutorialMode") ? 
					0 : 
					Convert.ToInt32(missionDic["TutorialMode"]),
				MissionTitle =
					!missionDic.ContainsKey("missionTitle") ? 
					string.Empty : 
					(string)missionDic["missionTitle"],
				MissionType =
					!missionDic.ContainsKey("missionType") ? 
					string.Empty : 
					(string)missionDic["missionType"],
				RewardsCoins =
					!missionDic.ContainsKey("rewardCoins") ? 
					0 : 
					Convert.ToInt32(missionDic["rewardCoins"]),
				RewardCardRarity =
					!missionDic.ContainsKey("rewardCardRarity") ? 
					string.Empty : 
					(string)missionDic["rewardCardRarity"],
				MissionDescription =
					!missionDic.ContainsKey("missionDescription") ? 
					string.Empty : 
					(string)missionDic["missionDescription"],
				Tutorial = tutData ?? new TutorialCampaignData()
			};

			resultMissionList.Add(missionData);
		} //endFor by mission
		
		return resultMissionList;
	}

	private List<Vector2> GetListOfMissionPositions(int storyNumber, int campaignNumber)
	{
		// Returned empty when the node list has no entry for this campaign.
		List<Vector2> listOfPositions = new List<Vector2>();
		
		if (!SecurePlayerPrefs.HasKey("NodeLists.plist"))
		{
			ParseData.LoadDefaultConfig("NodeLists.plist", false);
		}

		// The whole node-list plist is read and parsed again on every call, which means once per
		// campaign.
		string readerContent = LoadConfigFromPersistentPath("NodeLists.plist");
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> nodeListDic = DictionaryFromPlist(xmlDocument);
		// E.g. story 1, campaign 2 looks up Campaign1_2_nodeList~ipad.
		string pathToCoordinatesList = string.Format("Campaign{0}_{1}_nodeList~ipad", storyNumber, campaignNumber);
		if (!nodeListDic.ContainsKey(pathToCoordinatesList))
		{
			return listOfPositions;
		}

		List<object> coordinatesList = nodeListDic[pathToCoordinatesList] as List<object>;
		for (int i = 0; i < coordinatesList.Count; i++)
		{
			string rawPosition = coordinatesList[i].ToString();
			// Each entry is a text like {120, 340}: braces and spaces are trimmed from both ends,
			// leaving "120, 340", which splits at the comma into "120" and " 340".
			string trimedPosition = rawPosition.Trim(new [] {'{', ' ', '}'});
			string[] parseResult = trimedPosition.Split(new []{','});

			// Invariant culture keeps the dot as decimal separator whatever the device locale, and
			// float.Parse accepts the leading space, so the example gives Vector2(120, 340).
			listOfPositions.Add(new Vector2(float.Parse(parseResult[0], CultureInfo.InvariantCulture), float.Parse(parseResult[1], CultureInfo.InvariantCulture)));
		}

		return listOfPositions;
	}

	/// <summary>
	/// Maps each phrase dict to CutSceneData; any of its five fields may be absent and then becomes
	/// an empty string.
	/// </summary>
	private List<CutSceneData> GetCutSceneList(IEnumerable<object> scenesList)
	{
		List<CutSceneData> resutCutSceneList = new List<CutSceneData>();
		foreach (object cutScene in scenesList)
		{
			// Each item must be a dict; any other item yields null here and the ContainsKey call
			// below fails.
			Dictionary<string, object> data = cutScene as Dictionary<string, object>;
			CutSceneData cutScenePhraseData = new CutSceneData
				{
					Text =
						!data.ContainsKey("text") ? 
						string.Empty : 
						data["text"].ToString(),
					Position =
						!data.ContainsKey("position") ? 
						string.Empty : 
						data["position"].ToString(),
					BgImageName =
						!data.ContainsKey("background") ? 
						string.Empty : 
						data["background"].ToString(),
					CharacterImgName =
						!data.ContainsKey("characterImage") ? 
						string.Empty : 
						data["characterImage"].ToString(),
					CharacterTitle =
						!data.ContainsKey("characterTitle") ? 
						string.Empty : 
						data["characterTitle"].ToString(),
				};
			resutCutSceneList.Add(cutScenePhraseData);
		}
		return resutCutSceneList;
	}

	/// <summary>
	/// Receives a campaign's Details dict and returns at most one entry, keyed by index, holding
	/// its start cut-scenes or, when there are none, its end cut-scenes.
	/// </summary>
	private Dictionary<int, List<CutSceneData>> GetDetailsCutScenesDic(int index, Dictionary<string, object> campaignDic)
	{
		// Gives an empty list when neither key is present, which leads to an empty dictionary.
		List<object> listData = DefineAllCutScenesList(campaignDic);

		if (listData.Count == 0)
		{
			return new Dictionary<int, List<CutSceneData>>();
		}

		Dictionary<int, List<CutSceneData>> scensDic = new Dictionary<int, List<CutSceneData>>();
		scensDic.Add(index, GetCutSceneList(listData));
		return scensDic;
	}

	/// <summary>
	/// Collects one phrase list per numbered battle of the campaign, keyed by battle number, with
	/// cutSceneType choosing start or end phrases.
	/// </summary>
	private Dictionary<int, List<CutSceneData>> GetBattlesCutScenesDic(Dictionary<string, object> campaignDataDic, CutSceneType cutSceneType)
	{
		Dictionary<int, List<CutSceneData>> battlesCutScenesDic = new Dictionary<int, List<CutSceneData>>();
		for (int battlesCounter = 0; battlesCounter < campaignDataDic.Count; battlesCounter++)
		{
			// Keys therefore run from 1 to Count - 1, matching GetMissionsList; e.g. a campaign
			// dict with Details and battles 1 and 2 yields keys 1 and 2.
			if (battlesCounter > 0)
			{
				// because battle starts from "1"
				Dictionary<string, object> battleDic = campaignDataDic[battlesCounter.ToString()] as Dictionary<string, object>;
				List<CutSceneData> battleScenes = new List<CutSceneData>();

				List<object> scenesDicList = null;
				switch (cutSceneType)
				{
					case CutSceneType.StartCutScene:
						scenesDicList = DefineStartCutScenesList(battleDic);
						break;
					case CutSceneType.EndCutScene:
						scenesDicList = DefineEndCutScenesList(battleDic);
						break;
					default:
						scenesDicList = new List<object>(0);
						break;
				}

				// A battle without the requested key still gets an entry, holding an empty list.
				if (scenesDicList != null)
				{
					battleScenes = (scenesDicList.Count != 0) ? GetCutSceneList(scenesDicList) : new List<CutSceneData>();
				}
				
				battlesCutScenesDic.Add(battlesCounter, battleScenes);
			}
		}
		return battlesCutScenesDic;
	}

	/// <summary>
	/// StartCutScene wins when both keys exist; the end list is read only when there is no start
	/// list.
	/// </summary>
	private List<object> DefineAllCutScenesList(Dictionary<string, object> campaignDic)
	{
		List<object> listData = new List<object>();
		if (campaignDic.ContainsKey(StartCutSceneKey))
		{
			listData = campaignDic[StartCutSceneKey] as List<object>;
		}
		else if (campaignDic.ContainsKey(EndCutScene))
		{
			listData = campaignDic[EndCutScene] as List<object>;
		}
		return listData;
	}

	/// <summary>
	/// Null means the key is absent; GetBattlesCutScenesDic turns that into an empty list.
	/// </summary>
	private List<object> DefineStartCutScenesList(Dictionary<string, object> campaignDic)
	{
		if (campaignDic.ContainsKey(StartCutSceneKey))
		{
			return campaignDic[StartCutSceneKey] as List<object>;
		}
		return null;
	}

	private List<object> DefineEndCutScenesList(Dictionary<string, object> campaignDic)
	{
		if (campaignDic.ContainsKey(EndCutScene))
		{
			return campaignDic[EndCutScene] as List<object>;
		}
		return null;
	}

	public void ReadCampaignBattlesConfig()
	{
		if (!SecurePlayerPrefs.HasKey("CampaignBattles.plist"))
		{
			ParseData.LoadDefaultConfig("CampaignBattles.plist", false);
		}

		string readerContent = LoadConfigFromPersistentPath("CampaignBattles.plist");
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> configDictionary = DictionaryFromPlist(xmlDocument);
		Dictionary<string, object> storiesDic = configDictionary["Stories"] as Dictionary<string, object>;

		// Zero-based index into StoriesData.Stories, so the n-th story here attaches to the n-th
		// story read by ReadCampaignConfig; more stories here than there throws
		// ArgumentOutOfRangeException.
		int storyNumber = 0;
		foreach (var story in storiesDic)
		{
			Dictionary<string, object> campaignsDic = story.Value as Dictionary<string, object>;
			foreach (var campaign in campaignsDic)
			{
				string campaignKey = campaign.Key;
				Dictionary<string, object> battlesDic = campaign.Value as Dictionary<string, object>;
				// A campaign key already present in that story's BattlesData throws, e.g. on a
				// second call without a new ReadCampaignConfig in between.
				StoriesData.Stories[storyNumber].BattlesData.Add(campaignKey, new CampaignBattlesData());
				
				foreach (KeyValuePair<string, object> battle in battlesDic)
				{
					// Battle keys must be integer strings; they become both the BattlesDic key and
					// BattleNumber.
					int battleNumber = int.Parse(battle.Key);
					Dictionary<string, object> detailedBattleConfig = battle.Value as Dictionary<string, object>;
					string aboutText = !detailedBattleConfig.ContainsKey("About") ? string.Empty : (string)detailedBattleConfig["About"];
					// opponent is required; self is optional and falls back to an empty dict,
					// which GetPlayerData turns into null lists and life -1.
					Dictionary<string, object> opponentConfig = detailedBattleConfig["opponent"] as Dictionary<string, object>;
					
					Dictionary<string, object> selfConfig = !detailedBattleConfig.ContainsKey("self") ? 
						new Dictionary<string, object>() : detailedBattleConfig["self"] as Dictionary<string, object>;
					
					PlayerData opponentData = GetPlayerData(opponentConfig);
					PlayerData selfData = GetPlayerData(selfConfig);
					
					StoriesData.Stories[storyNumber].BattlesData[campaignKey].BattlesDic.Add(battleNumber, new BattleData
					{
						AboutText = aboutText,
						BattleNumber = battleNumber,
						OpponentData = opponentData,
						SelfData = selfData
					});
				}//EndBattle
			}//EndCampaign
			storyNumber++;
		}//EndStory
	}

	/// <summary>
	/// An absent Deck, Hand, Board, FrontRow or BackRow gives a null list rather than an empty one,
	/// so null means not configured.
	/// </summary>
	private PlayerData GetPlayerData(Dictionary<string, object> playerConfig)
	{
		List<string> deckList = !playerConfig.ContainsKey("Deck") ? null
			: (playerConfig["Deck"] as List<object>).ConvertAll(input => (string)input);
		List<string> handList = !playerConfig.ContainsKey("Hand") ? null 
			: (playerConfig["Hand"] as List<object>).ConvertAll(input => (string)input);
		Dictionary<string, object> boardDic = !playerConfig.ContainsKey("Board") ? null 
			: playerConfig["Board"] as Dictionary<string, object>;

		List<string> frontRowList = null;
		List<string> backRowList = null;
		if (boardDic != null)
		{
			frontRowList = !boardDic.ContainsKey("FrontRow") ? null 
				: (boardDic["FrontRow"] as List<object>).ConvertAll(input => (string)input);
			backRowList = !boardDic.ContainsKey("BackRow") ? null 
				: (boardDic["BackRow"] as List<object>).ConvertAll(input => (string)input);
		}

		// -1 marks a life total that the config does not set.
		int playerLife =  !playerConfig.ContainsKey("Life") ? -1 : int.Parse(playerConfig["Life"] as string);

		return new PlayerData
			{
				Life = playerLife,
				BackRow = backRowList,
				FrontRow = frontRowList,
				Deck = deckList,
				Hand = handList
			};
	}

	public void ReadStoreConfig()
	{
		StoreData = new StoreData();

		if (!SecurePlayerPrefs.HasKey("PurchaseConfig.plist"))
		{
			ParseData.LoadDefaultConfig("PurchaseConfig.plist", false);
		}

		string readerContent = LoadConfigFromPersistentPath("PurchaseConfig.plist");
		XmlDocument xmlDocument = LoadPlistFile(readerContent);	
		Dictionary<string, object> configDictionary = DictionaryFromPlist(xmlDocument);

        // EnableOnlineStore defaults to true when absent; its value must be the text true or
        // false, since bool.Parse receives the element's inner text.
        StoreData.EnabledOnlineStore = !configDictionary.ContainsKey("EnableOnlineStore") || bool.Parse((string)configDictionary["EnableOnlineStore"]);
        StoreData.PlayerStartCoins = !configDictionary.ContainsKey("PlayerStartCoins") ? 0 : int.Parse((string)configDictionary["PlayerStartCoins"]);
		// CardRarityUpgradeChance, Series and Descriptions have no default, and a missing key
		// throws KeyNotFoundException.
		StoreData.CardRarityUpgradeChance = int.Parse((string)configDictionary["CardRarityUpgradeChance"]);

		Dictionary<string, object> seriesConfig = (Dictionary<string, object>)configDictionary["Series"];
		Dictionary<string, object> descriptionsConfig = (Dictionary<string, object>)configDictionary["Descriptions"];

		ParseStoreSeries(seriesConfig);
		ParseStoreDescriptions(descriptionsConfig);
	}
	
	private void ParseStoreSeries(Dictionary<string, object> seriesConfig)
	{
		foreach (var series in seriesConfig)
		{
			string seriesRawName = series.Key;
			// Spaces are removed before Enum.Parse, so a key like "Some Series" must match a
			// Series member named SomeSeries exactly; an unknown name throws ArgumentException.
			seriesRawName = seriesRawName.Replace(" ", string.Empty);
			Series curSerie = (Series)Enum.Parse(typeof(Series), seriesRawName);
			
			// Two keys that map to the same member throw on Add.
			StoreData.SeriesDic.Add(curSerie, new List<StoreSeries>());
			
			Dictionary<string, object> curSerieDic = (Dictionary<string, object>)series.Value;
			
			// The product-type keys are not kept; only each entry's ProductID and Coins, empty
			// when absent, reach the StoreSeries.
			foreach (var productType in curSerieDic)
			{
				Dictionary<string, object> curProdyctTypeDic = (Dictionary<string, object>)productType.Value;
				
				string productID = string.Empty;
				if (curProdyctTypeDic.ContainsKey("ProductID"))
				{
					productID = (string)curProdyctTypeDic["ProductID"];
				}

				string coins = string.Empty;
				if (curProdyctTypeDic.ContainsKey("Coins"))
				{
					coins = (string)curProdyctTypeDic["Coins"];
				}
				
				StoreSeries storeSerie = new StoreSeries
				{
					ProductID = productID,
					Coins = coins,
					SeriesType = curSerie
				};

				StoreData.SeriesDic[curSerie].Add(storeSerie);
			}// end seriestype parsing
		}// end serie parsing
	}

	private void ParseStoreDescriptions(Dictionary<string, object> descConfig)
	{
		// The keys of Descriptions are ignored, and the list follows the dict's enumeration order.
		foreach (var description in descConfig.Values)
		{
			Dictionary<string, object> desc = (Dictionary<string, object>)description;
			
			string title = (string)desc["PackTitle"];
			string descript = (string)desc["PackDescription"];
			// All five fields are required, and the three counts must be integer strings.
			int commonNumber = int.Parse((string)desc["Common"]);
			int uncommonNumber = int.Parse((string)desc["Uncommon"]);
			int rareNumber = int.Parse((string)desc["Rare"]);
				
			StorePackDescription storePackDesc = new StorePackDescription
			{
				Title = title,
				Description = descript,
				CommonNumber = commonNumber,
				UncommonNumber = uncommonNumber,
				RareNumber = rareNumber
			};
				
			StoreData.PacksDescriptionsList.Add(storePackDesc);
		}// end description parsing
	}

	public void ReadAdvertConfig()
	{
		if (!SecurePlayerPrefs.HasKey("AdsConfig.json"))
		{
			ParseData.LoadDefaultConfig("AdsConfig.json", false);
		}

		string readerContent = LoadConfigFromPersistentPath("AdsConfig.json");
		JSONNode advertPartners = JSON.Parse(readerContent);

		// enabled defaults to true when the JSON has no such key.
		bool enabled = !advertPartners.ContainsKey("enabled") || advertPartners["enabled"].AsBool;

		// Each ad partner is read by a fixed key under partners.
		JSONNode nodePartner = advertPartners["partners"];
		JSONNode nodeTalmevel = nodePartner["Talmevel"];
		JSONNode nodeAdcolony = nodePartner["AdColony"];
		JSONNode nodeTapjoy = nodePartner["Tapjoy"];

		AdConfig.Enabled = enabled;

		AdConfig.Talmevel.AppId = nodeTalmevel["appId"].Value;
		AdConfig.Talmevel.BaseUrl = nodeTalmevel["baseURL"].Value;
		AdConfig.Talmevel.Property = nodeTalmevel["property"].Value;

		// Awards are appended to the existing list, so running this twice doubles them.
		foreach (JSONNode award in nodeTalmevel["awards"].AsArray)
		{
			AdConfig.Talmevel.Awards.Add(new AdConfig.TalmevelConfig.TalmevelAwards
			{
				Id = award["id"].Value,
				Currency = award["currency"].Value,
				Value = award["value"]
			});
		}

		AdConfig.AdColony.AppId = nodeAdcolony["appID"].Value;
		AdConfig.AdColony.ZoneId = nodeAdcolony["zoneID"].Value;

		AdConfig.TapJoy.SdkKey = nodeTapjoy["sdkKey"];
		AdConfig.TapJoy.LaunchPlacement = nodeTapjoy["launch"];
		AdConfig.TapJoy.WinBattlePlacement = nodeTapjoy["win"];
		AdConfig.TapJoy.LoseBattlePlacement = nodeTapjoy["lose"];
		AdConfig.TapJoy.OfferWallPlacement = nodeTapjoy["offerwall"];
	}

	public void ReadLocalizationConfig()
	{
		if (!SecurePlayerPrefs.HasKey("localization.json"))
		{
			ParseData.LoadDefaultConfig("localization.json", false);
		}

		string readerContent = LoadConfigFromPersistentPath("localization.json");
		JSONNode localizations = JSON.Parse(readerContent);

		// Each entry of the localization index names one language, whose texts are stored under
		// local-<name>.json, e.g. name en gives local-en.json.
		for (int i = 0; i < localizations.Count; i++)
		{
			GameLogger.Log(localizations[i].ToString());
			string displayName = (string)localizations[i]["displayName"];
			string locName = (string)localizations[i]["name"];
			string locFlag = (string)localizations[i]["flag"];
			string locFont = (string)localizations[i]["fontName"];
			string locFileName = string.Format("local-{0}.json", locName);

			// Each language file has its own prefs key and default load, checked separately from
			// the index.
			if (!SecurePlayerPrefs.HasKey(locFileName))
			{
				ParseData.LoadDefaultConfig(locFileName, false);
			}

			string locFile = LoadConfigFromPersistentPath(locFileName);
			// Each load resolves the current language again, so the last one sees every language
			// loaded.
			LocalizationManager.Instance.LoadLocalizationConfig(displayName, locName, locFlag, locFont, locFile);
		}
	}
}
