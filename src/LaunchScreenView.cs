/*
 * Shows a launch background stretched across the UI root and removes itself after five seconds or
 * on the first tap on the background, whichever comes first.
 */
using System.Collections;
using UnityEngine;

public class LaunchScreenView : MonoBehaviour
{
    [SerializeField]
    private UI2DSprite _bg;

    private void Start()
    {
        StartCoroutine(ResizeBackground());
        StartCoroutine(AutoRelease(5.0f));

        var eventListener = _bg.GetComponent<UIEventListener>();
        eventListener.onClick = (go) =>
            {
                // Stops the resize and timer coroutines before destroying on tap.
                StopAllCoroutines();
                Destroy(gameObject);
            };
    }

    private void Update()
    {
    }

    private IEnumerator ResizeBackground()
    {
        yield return new WaitForEndOfFrame();
        // Runs after the first frame ends and needs at least one UIRoot; it stretches the sprite
        // edge to edge with no offset.
        _bg.leftAnchor.target = UIRoot.list[0].transform;
        _bg.rightAnchor.target = UIRoot.list[0].transform;
        _bg.leftAnchor.relative = 0.0f;
        _bg.rightAnchor.relative = 1.0f;
        _bg.leftAnchor.absolute = 0;
        _bg.rightAnchor.absolute = 0;
        _bg.ResetAnchors();
    }

    private IEnumerator AutoRelease(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(gameObject);
    }
}
