/*
 * Holds campaign content as plain data: a set of campaigns with the cutscenes shown first in the
 * story, each campaign's missions, map positions, deck restrictions and cutscene lists, and
 * per-mission tutorial scripts. Text properties keep a localization key in a private field and
 * look it up through LocalizationManager on every read, so a getter returns the text for the key
 * rather than the key itself. Constructors create empty collections, so a loader can add entries
 * at once without null checks.
 */
using System.Collections.Generic;

using UnityEngine;

public class CampaignsData {
    /// <summary>
    /// The null initializer never shows, because the constructor replaces it with an empty list
    /// before the object is returned.
    /// </summary>
    public List<CampaignData> CampaignsDatas = null;

    public CampaignsData(){

        this.CampaignsDatas = new List<CampaignData>();
        this.FirstStoryCutScenesList = new List<CutSceneData>();
    }

    public List<CutSceneData> FirstStoryCutScenesList { get; set; }
}

     public class CampaignData {

        private string _campaignTitle;

        public CampaignData(){
            // Each dictionary maps an int key to an ordered list of scenes; the Dictionary indexer
            // throws KeyNotFoundException for a key that was never added.
            this.CampaignDetailsCutSceneDic = new Dictionary<int,List<CutSceneData>> ();
            this.BattleStartScenesDic = new Dictionary<int,List<CutSceneData>> ();
            this.BattleEndScenesDic = new Dictionary<int,List<CutSceneData>> ();
            this.MissionsList = new List<CampaignMissionData>();
            // Nothing in this class ties the length of this list to MissionsList; the two are
            // filled separately.
            this.MissionPositionsList = new List<Vector2>();
            this.RestrictedCardTypes = new List<CardType>();
        }

        public string CampaignKey { get; set; }

        public string CampaignTitle
        {
            get {
                // The getter returns the localized text, so the raw key given to the setter cannot
                // be read back through this class.
                return LocalizationManager.Instance.GetLocalizedStringForKey(_campaignTitle);
            }
            set{ _campaignTitle = value; }
        }

        /// <summary>
        /// Width of the campaign's node map in map pixels; the map is 1024 high.
        /// </summary>
        public int MapWidth { get; set; }

        /// <summary>
        /// Keyed by the campaign's index in its story.
        /// </summary>
        public Dictionary<int,List<CutSceneData>> CampaignDetailsCutSceneDic { get; set; }

        public Dictionary<int,List<CutSceneData>> BattleStartScenesDic { get; set; }

        public Dictionary<int,List<CutSceneData>> BattleEndScenesDic { get; set; }

        public List<CampaignMissionData> MissionsList { get; set; }
        public List<Vector2> MissionPositionsList { get; set; }

        /// <summary>
        /// Card types a deck may not hold for this campaign's battles; the feedback is a
        /// localization key shown when the deck breaks the rule.
        /// </summary>
        public List<CardType> RestrictedCardTypes { get; set; }
        public string RestrictedCardTypesFeedback { get; set; }

     }

     public class CampaignMissionData {

        private string _missionTitle;
        private string _missionDescription;

        public CampaignMissionData () {
            // Every mission starts with an empty tutorial object, even one that is not a tutorial,
            // so Tutorial is non-null unless a caller reassigns it.
            this.Tutorial = new TutorialCampaignData();
        }

        public int TutorialMode { get; set; }
        public string MissionTitle
        {
            get {
                return LocalizationManager.Instance.GetLocalizedStringForKey(_missionTitle);
            }
            set{ _missionTitle = value; }
        }

        public string MissionType { get; set; }
        public string RewardCardRarity { get; set; }
        public int RewardsCoins { get; set; }
        public string MissionDescription {
            get {
                return LocalizationManager.Instance.GetLocalizedStringForKey(_missionDescription);
            }
            set{ _missionDescription = value; }
        }

        public TutorialCampaignData Tutorial { get; set; }

     }

     public class TutorialCampaignData {

        private string _villainTitle;
        private string _rangerTitle;

        public TutorialCampaignData () {

            // The sequence starts empty and keeps its steps in the order they are added.
            this.ActionSequence = new List<ActionOfSequence>();
        }

        public string VillainImage { get; set; }

        public string VillainTitle
        {
            get {
                return LocalizationManager.Instance.GetLocalizedStringForKey(_villainTitle);
            }
            set{ _villainTitle = value; }
        }

        public string RangerImage  { get; set; }
        public string RangerTitle
        {
            get {
                return LocalizationManager.Instance.GetLocalizedStringForKey(_rangerTitle);
            }
            set{ _rangerTitle = value; }
        }

        public List<ActionOfSequence> ActionSequence { get; set; }

        /// <summary>
        /// One scripted step: a localized speech line plus string and flag settings. No defaults
        /// are set, so unset flags read false, PointsLeft reads 0 and the strings read null.
        /// </summary>
        public class ActionOfSequence {

            private string _speech;

            public ActionOfSequence(){}
            public string Speech
            {
                get {
                    return LocalizationManager.Instance.GetLocalizedStringForKey(_speech);
                }
                set{ _speech = value; }
            }
            public string Side { get; set; }
            public string Hand { get; set; }
            public string Board { get; set; }
            public int  PointsLeft { get; set; }
            public bool LifeOpponent  { get; set; }
            public bool DeckOpponent  { get; set; }
            public bool PlayerTurn { get; set; }
            public bool ActionButton { get; set; }
            public bool AITurn { get; set; }
            public bool ActionDeck { get; set; }
            public bool IgnoreNextPower { get; set; }
            public string  Sound { get; set; }

        }

     }

     public class CutSceneData {

        private string _text;


        /// <summary>
        /// Only Text passes through localization; CharacterTitle, Position and the image names are
        /// returned exactly as stored.
        /// </summary>
        public CutSceneData () {}
        public string Text
        {
            get {
                return LocalizationManager.Instance.GetLocalizedStringForKey(_text);
            }
            set{ _text = value; }
        }



         public string  Position { get; set; }
         public string BgImageName { get; set; }
        public string CharacterImgName { get; set; }
        public string CharacterTitle { get; set; }

     }
