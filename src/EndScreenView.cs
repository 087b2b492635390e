/*
 * Shows an offer screen after a battle, ahead of the win screen. Create builds the prefab, and
 * Init stores the listener and the result map. Either button removes this screen and opens
 * WinScreenView with the same listener and result. The coins button first waits half a second,
 * then continues in the callback it passes to AdsManager.ShowAd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndScreenView : MonoBehaviour
{
    [SerializeField]
    private GameObject _adsScreen;
    [SerializeField]
    private UIEventListener _notNowBtn;
    [SerializeField]
    private UIEventListener _getCoinsBtn;

    private IGameListener _gameListener;
    private Dictionary<string, object> _result;

    private bool _wonBattle;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void Start()
    {
        _notNowBtn.onClick = OnNotNowBtnClick;
        _getCoinsBtn.onClick = OnGetCoinsBtnClick;
        _adsScreen.SetActive(true);
    }

    public static EndScreenView Create(IGameListener gameListener, Dictionary<string, object> result)
    {
        var endScreen = UIHelper.Instance.CreatePrefab<EndScreenView>(PrefabName.EndScreen);
        endScreen.Init(gameListener, result);
        return endScreen;
    }

    private void Init(IGameListener gameListener, Dictionary<string, object> result)
    {
        _gameListener = gameListener;
        _result = result;
        // The result must hold a boolean "WinResult" entry; the cast throws otherwise.
        _wonBattle = (bool)result["WinResult"];
    }

    private void OnNotNowBtnClick(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        HideAdsScreen();
        CreateWinScreen();
    }

    private void OnGetCoinsBtnClick(GameObject go)
    {
        AudioController.Instance.PlaySound("Selected");
        MainController.RunAfterSeconds(0.5f, () =>
            {
                // The battle outcome is passed to ShowAd together with the continuation that moves
                // on to the win screen.
                AdsManager.Instance.ShowAd(_wonBattle, () =>
                {
                    HideAdsScreen();
                    CreateWinScreen();
                });
            });
    }

    void HideAdsScreen()
    {
        // Destruction is delayed 0.2 s, so CreateWinScreen runs while this screen still exists.
        Destroy(gameObject, 0.2f);
    }

    void CreateWinScreen()
    {
        WinScreenView.Create(_gameListener, _result);
    }

    private IEnumerator ResizeBackground(UIWidget background)
    {
        yield return new WaitForEndOfFrame();

        background.leftAnchor.target = UIRoot.list[0].transform;
        background.rightAnchor.target = UIRoot.list[0].transform;

        background.leftAnchor.relative = 0;
        background.rightAnchor.relative = 1;

        background.leftAnchor.absolute = 0;
        background.rightAnchor.absolute = 0;

        background.ResetAnchors();
    }
}
