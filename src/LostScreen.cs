/*
 * Plays the loss music, waits five seconds, then runs the callback given to Create and destroys
 * itself.
 */
using System;
using UnityEngine;

public class LostScreen : MonoBehaviour
{
    private const float Delay = 5.0f;

    private Action _endTimeAction;
    private float _currentTime;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void Start()
    {
        AudioController.Instance.PlayGameMusic(false);
        AudioController.Instance.PlayLostMusic();
    }

    private void Update()
    {
        // _currentTime starts at Delay in Init, which Create calls right after instantiating, so
        // the callback fires once about five seconds after creation.
        _currentTime -= Time.deltaTime;
        if (_currentTime <= 0)
        {
            _currentTime = Delay;
            if (_endTimeAction != null)
                _endTimeAction();
            Destroy(gameObject);
        }
    }

    public static LostScreen Create(Action finishAction)
    {
        LostScreen value = UIHelper.Instance.CreatePrefab<LostScreen>(PrefabName.LostScreen);
        value.Init(finishAction);

        return value;
    }

    private void Init(Action finishAction)
    {
        _endTimeAction = finishAction;
        _currentTime = Delay;
    }
}
