/*
 * Plays a sprite-sheet animation on a RawImage by stepping its uvRect through frames parsed from a
 * config dictionary. Create instantiates the prefab, and Init stores the texture, scale factor and
 * follow target before turning each frame entry into a normalized UV rect and a pixel size. Play
 * enables the component. While enabled, Update advances the frame index once the scheduled time
 * passes, follows the target's position and raises OnAnimationEnd at each wrap. UpdateSprite
 * applies the current frame and schedules the next one from the framerate.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

public class RawImageAnimation : MonoBehaviour
{
    public Action OnAnimationEnd;
    
    #region Private vars

    /// <summary>
    /// Stays zero unless GameView.CardScaleFactor is nonzero at Init. While it is zero,
    /// UpdateSprite gives every frame a size of zero.
    /// </summary>
    Vector2 _scaleFactor = Vector2.zero;
    
    RawImage _rawImage;
    RectTransform _transform;
    Transform _targetTransform;
    Texture2D _texture;
    List<Rect> _frames;
    List<Vector2> _framesSizes;

    #endregion

    #region Inspector fields

    /// <summary>
    /// Animation framerate. Positive value means forward animation, negative -- backwards.
    /// </summary>
    [SerializeField]
    protected int framerate = 20;

    /// <summary>
    /// Whether the animation will ignore the Time.timeScale setting.
    /// </summary>
    public bool ignoreTimeScale = true;

    /// <summary>
    /// Whether the animation will be looping.
    /// </summary>
    public bool loop = true;

    #endregion

    /// <summary>
    /// Whether the animation is currently playing.
    /// </summary>
    public bool isPlaying { get { return enabled; } }

    /// <summary>
    /// Animation framerate. Positive value means forward animation, negative -- backwards.
    /// </summary>
    public int framesPerSecond { get { return framerate; } set { framerate = value; } } 

    ///<param name="animationConfig">
    /// <para>Dictionary { string -> object } with animation configuration.</para>
    /// <para>Fields of configuration:</para>
    /// <para>frames - dictionary of dictionaries - animation frames</para>
    /// </param>
    public static RawImageAnimation Create(Texture2D texture, Dictionary<string, object> animationConfig, Transform target)
    {
        // Returns null without creating anything when the texture or the config is missing.
        if (texture == null || animationConfig == null)
            return null;
        var anim = UIHelper.Instance.CreatePrefab<RawImageAnimation>(PrefabName.RawImageAnimation, null);
        anim.Init(texture, animationConfig, target);
        return anim;
    }

    void Init(Texture2D texture, Dictionary<string, object> animationConfig, Transform target)
    {
        _texture = texture;

        _rawImage = GetComponent<RawImage>();
        if (_rawImage != null)
            _rawImage.texture = _texture;

        if (GameView.CardScaleFactor != Vector2.zero)
            _scaleFactor = GameView.CardScaleFactor;

        _transform = transform as RectTransform;
        _targetTransform = target;
        CreateAnimationFrames(animationConfig);
    }

    void CreateAnimationFrames(Dictionary<string, object> animConfig)
    {
        _frames = new List<Rect>();
        _framesSizes = new List<Vector2>();

        // The config must hold a "frames" key. Frames are added in the order the dictionary
        // enumerates them.
        var frames = (Dictionary<string, object>)animConfig["frames"];

        float spriteSheetHeight = _texture.height;
        float spriteSheetWidth = _texture.width;

        foreach (var pair in frames)
        {
            var frame = (Dictionary<string, object>)pair.Value;
            // Expects a string of the form {{x,y},{w,h}}: splitting on commas and trimming braces
            // leaves x, y, width and height in pixels.
            string[] spriteRectVals = ((string)frame["frame"]).Split(',');
            
            for (int i = 0; i < spriteRectVals.Length; i++)
                spriteRectVals[i] = spriteRectVals[i].Trim(new char[] { '{', '}' });
            
            var height = float.Parse(spriteRectVals[3]);
            var width = float.Parse(spriteRectVals[2]);
            _framesSizes.Add(new Vector2(width,height));

            float x = float.Parse(spriteRectVals[0]) / spriteSheetWidth;
            // The vertical origin is flipped into UV space. For example, on a 256-pixel-high
            // sheet, a 64-high frame at y 0 gives (256 - 0 - 64 - 1) / 256 = 191/256.
            float y = (spriteSheetHeight - float.Parse(spriteRectVals[1]) - height - 1) / spriteSheetHeight;
            
            float w = float.Parse(spriteRectVals[2])/spriteSheetWidth;
            float h = height/spriteSheetHeight;
            
            var newRect = new Rect(x, y, w, h);
            _frames.Add(newRect);
        }
    }

    public void Play()
    {
        if (_frames == null || _frames.Count == 0) return;

        // A stopped, non-looping animation whose next step would leave the frame range restarts
        // from the first frame, or from the last frame when playing backwards.
        if (!enabled && !loop)
        {
            int i = framerate <= 0 ? mIndex - 1 : mIndex + 1;
            if (i < 0 || i >= _frames.Count)
                mIndex = framerate >= 0 ? 0 : _frames.Count - 1;
        }
        enabled = true;
        if (_rawImage != null)
            _rawImage.enabled = true;
        UpdateSprite();
    }

    public void Pause()
    {
        enabled = false;
    }

    public void ResetToBeginning()
    {
        // Needs the frame list built by Init. A forward animation returns to frame 0 and a
        // backward one to the last frame.
        mIndex = framerate >= 0 ? 0 : _frames.Count - 1;
        UpdateSprite();
    }

    #region Private members

    int mIndex = 0;
    float mUpdate = 0f;

    #endregion

    void Update()
    {
        if (_frames == null || _frames.Count == 0)
        {
            enabled = false;
            if (_rawImage != null)
                _rawImage.enabled = false;
        }
        else if (framerate != 0)
        {
            float currentTime = ignoreTimeScale ? RealTime.time : Time.time;

            // mUpdate holds the time the next frame is due, as set by UpdateSprite. At most one
            // frame is advanced per Update call.
            if (mUpdate < currentTime)
            {
                mUpdate = currentTime;
                int i = framerate < 0 ? mIndex - 1 : mIndex + 1;

                // Stepping past either end raises the callback on every wrap. A non-looping
                // animation then hides itself and resets its index and timer instead of wrapping.
                if (i < 0 || i >= _frames.Count)
                {
                    if (OnAnimationEnd != null)
                    {
                        OnAnimationEnd();
                    }

                    if (!loop)
                    {
                        enabled = false;
                        if (_rawImage != null)
                            _rawImage.enabled = false;

                        mIndex = 0;
                        mUpdate = 0f;
                        return;
                    }
                }
                // Wraps the index into range; with 5 frames, 5 becomes 0 and -1 becomes 4.
                mIndex = NGUIMath.RepeatIndex(i, _frames.Count);

                if(_transform != null && _targetTransform != null)
                    _transform.position = _targetTransform.position;
              
                UpdateSprite();
            }
        }
    }

    void UpdateSprite()
    {
        if (_rawImage == null) 
        {
            // Fetches the RawImage if Init did not find one. Without one, the animation disables
            // itself.
            _rawImage = GetComponent<RawImage>();

            if (_rawImage == null)
            {
                enabled = false;
                return;
            }
            _rawImage.texture = _texture;
        }
        float currentTime = ignoreTimeScale ? RealTime.time : Time.time;
        if (framerate != 0)
        {
            // Schedules the next frame 1/|framerate| seconds ahead, for example 50 ms at 20 or
            // -20.
            mUpdate = currentTime + Mathf.Abs(1f / framerate);
        }

         var frameSize = _framesSizes[mIndex];

        // Square frames use the width for both sides, scaled only by the horizontal factor, so
        // they stay square even when the two factors differ.
        if (frameSize.x == (_framesSizes[mIndex].y))
        {
            _transform.sizeDelta = new Vector2(_framesSizes[mIndex].x * _scaleFactor.x, _framesSizes[mIndex].x * _scaleFactor.x);
        }
        else
        {
            _transform.sizeDelta = new Vector2(_framesSizes[mIndex].x * _scaleFactor.x, _framesSizes[mIndex].y * _scaleFactor.y);
        }

         _rawImage.uvRect = _frames[mIndex];
    }

    /// <summary>
    /// Drops the callback, the frame data and the texture reference. Afterwards Play returns early
    /// and Update disables the component.
    /// </summary>
    public void Dispose()
    {
        OnAnimationEnd = null;
        _frames.Clear();
        _frames = null;
        _framesSizes.Clear();
        _framesSizes = null;

        _texture = null;
    }
}
