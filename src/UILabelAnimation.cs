using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A short-lived text over a card or a player's life telling a change, such as "-3", "+1" or
/// "Immune". It rises and fades out, then tells OnAnimationEnded and removes itself.
/// </summary>
public class UILabelAnimation : MonoBehaviour
{
    private const float Duration = 1f;

    private const float RiseHeight = 60f;

    [SerializeField]
    private UILabel _label;

    private bool _isEnded;

    public Action OnAnimationEnded;

    public void StartAnimation(string text)
    {
        int value;
        bool isNumber = int.TryParse(text, out value);
        _label.text = isNumber && value > 0 ? "+" + value : text;
        _label.color = !isNumber ? Color.white : (value < 0 ? new Color(1f, 0.2f, 0.2f) : new Color(0.2f, 1f, 0.2f));

        StartCoroutine(Animate());
    }

    void OnDestroy()
    {
        // A label removed with its card still tells its end, so nobody waits for it.
        EndAnimation();
    }

    private IEnumerator Animate()
    {
        Vector3 startPosition = transform.localPosition;
        float time = 0f;
        while (time < Duration)
        {
            time += Time.deltaTime;
            float part = Mathf.Clamp01(time / Duration);
            transform.localPosition = startPosition + new Vector3(0f, RiseHeight * part, 0f);
            _label.alpha = 1f - part;
            yield return null;
        }

        EndAnimation();
        Destroy(gameObject);
    }

    private void EndAnimation()
    {
        if (_isEnded)
        {
            return;
        }

        _isEnded = true;
        if (OnAnimationEnded != null)
        {
            OnAnimationEnded();
        }
    }
}
