/*
 * Fills a dialogue's title and message labels from tutorial config data. Awake applies the
 * localization font to child labels, and Init then sets the text.
 */
using UnityEngine;

public class DialogueView : MonoBehaviour 
{
	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _messageLabel;

	private void Awake()
	{
		LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
	}
	
	public void Init(int actionId, PrefabName prefabName)
	{
		// All three indices are fixed at zero, so every dialogue reads the first mission's
		// tutorial. Only actionId selects which speech is shown.
		int story = 0;
		int campaign = 0;
		int mission = 0;

        // Only the ranger dialogue prefab gets the ranger title; any other prefab name gets the
        // villain title.
        string title = prefabName != PrefabName.RangerDialoguePrefab ? ConfigsReader.Instance.StoriesData.Stories[story].CampaignsDatas[campaign].MissionsList[mission].Tutorial.VillainTitle : ConfigsReader.Instance.StoriesData.Stories[story].CampaignsDatas[campaign].MissionsList[mission].Tutorial.RangerTitle;
		
		_titleLabel.text = title;
		_messageLabel.text = ConfigsReader.Instance.StoriesData.Stories[story].CampaignsDatas[campaign].MissionsList[mission].Tutorial.ActionSequence[actionId].Speech;
	}
}
