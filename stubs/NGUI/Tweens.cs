// Stand-in for the NGUI widget library: tweens and springs (UITweener, TweenAlpha, TweenScale, SpringPosition,
// SpringPanel). They move their value over frames by the engine's Time.deltaTime and run onFinished at the end.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of the tweens: plays from 0 to 1 over duration (after delay), forward or in reverse.</summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	/// <summary>Run once each time the tween reaches its end.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mFactor;
	float mAmountPerDelta = 1000f;
	// The list being run while onFinished runs, so a handler can take itself out of it.
	List<EventDelegate> mRunning;

	float amountPerDelta
	{
		get
		{
			if (duration <= 0f) return 1000f;
			float amount = 1f / duration;
			return mAmountPerDelta < 0f ? -amount : amount;
		}
	}

	public void AddOnFinished(EventDelegate del)
	{
		EventDelegate.Add(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		if (onFinished != null) onFinished.Remove(del);
		if (mRunning != null) mRunning.Remove(del);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;
		if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor, true);
			enabled = false;
			Finish();
		}
		else
		{
			OnUpdate(mFactor, false);
		}
	}

	void Finish()
	{
		UITweener old = current;
		current = this;
		// The handlers run from the old list while a new one takes additions; those not one-shot are kept.
		List<EventDelegate> running = onFinished;
		mRunning = running;
		onFinished = new List<EventDelegate>();
		try
		{
			EventDelegate.Execute(running);
		}
		finally
		{
			foreach (EventDelegate del in running)
			{
				if (del != null && !del.oneShot) EventDelegate.Add(onFinished, del, false);
			}
			mRunning = null;
			current = old;
		}
	}

	/// <summary>Sets the value for the factor (0 = from, 1 = to).</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Gets or adds the tween on the object and restarts it from the start over the duration.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.enabled = true;
		return comp;
	}
}

/// <summary>Tweens the alpha of the widget or panel on its object (or the first one below it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mValue = 1f;

	UIRect rect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : mValue; }
		set
		{
			mValue = value;
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Fades the object from its current alpha to alpha; with no duration it is set at once, without onFinished.</summary>
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.OnUpdate(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the local scale of its object.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>Scales the object from its current scale to scale; with no duration it is set at once, without onFinished.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.OnUpdate(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Springs its object's local position to target, then calls onFinished and turns itself off.</summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	/// <summary>Called once the target is reached. Begin keeps the callback of a spring already there.</summary>
	public OnFinished onFinished;

	float mThreshold;

	protected virtual void Update()
	{
		Transform t = transform;
		if (mThreshold == 0f) mThreshold = (target - t.localPosition).sqrMagnitude * 0.00001f;
		t.localPosition = Spring(t.localPosition, target, strength, Time.deltaTime);
		if (mThreshold >= (target - t.localPosition).sqrMagnitude)
		{
			t.localPosition = target;
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>Gets or adds the spring on the object and aims it at pos.</summary>
	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}

	/// <summary>Moves from towards to by a share that grows with strength and time.</summary>
	internal static Vector3 Spring(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		float share = 1f - System.MathF.Exp(-strength * Mathf.Min(deltaTime, 1f));
		return from + (to - from) * share;
	}
}

/// <summary>Springs a panel's object to target, moving its clip offset the other way, then calls onFinished.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected virtual void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		Vector3 after = SpringPosition.Spring(before, target, strength, Time.deltaTime);
		bool arrived = (target - after).sqrMagnitude < 0.01f;
		if (arrived) after = target;
		t.localPosition = after;

		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Vector3 moved = after - before;
			Vector2 co = panel.clipOffset;
			panel.clipOffset = new Vector2(co.x - moved.x, co.y - moved.y);
		}

		if (arrived)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	/// <summary>Gets or adds the spring on the panel's object and aims it at pos.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
