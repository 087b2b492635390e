// Stand-in for the NGUI widget library: input (UICamera, UIEventListener, UIButton, UIInput, UIPopupList,
// UIProgressBar, UISlider, UIScrollBar). There is no touch screen: a host delivers the touch messages with
// UICamera.Notify (OnClick, OnDoubleClick, OnPress(bool), OnDragStart, OnDragEnd, OnDrop(GameObject)) and the
// components below react to them as NGUI's do.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>NGUI's event system: here only the message delivery and the hovered object.</summary>
public static class UICamera
{
	/// <summary>The object under the touch; a host sets it while it ends a drag over a target.</summary>
	public static GameObject hoveredObject;

	/// <summary>Sends the message to the object if it is active (no receiver needed).</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>Turns the touch messages its object receives into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	/// <summary>Any value the code wants to find again on the object.</summary>
	public object parameter;

	public VoidDelegate onClick;
	public VoidDelegate onDoubleClick;
	public BoolDelegate onPress;

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnDoubleClick()
	{
		if (onDoubleClick != null) onDoubleClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}

	/// <summary>The object's listener, added if it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>A button: runs onClick when clicked while enabled. Disabling it turns its collider off, as NGUI does.</summary>
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] Sprite mNormalSprite2D;

	/// <summary>The sprite shown in the normal state.</summary>
	public Sprite normalSprite2D
	{
		get { return mNormalSprite2D; }
		set { mNormalSprite2D = value; }
	}

	/// <summary>
	/// Whether the button takes touches: the component enabled and its collider (if it has one) on.
	/// Setting it turns the collider on or off; a button without a collider turns itself on or off.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			Collider2D col2D = GetComponent<Collider2D>();
			if (col == null && col2D == null) return true;
			return (col != null && col.enabled) || (col2D != null && col2D.enabled);
		}
		set
		{
			Collider col = GetComponent<Collider>();
			Collider2D col2D = GetComponent<Collider2D>();
			if (col != null) col.enabled = value;
			if (col2D != null) col2D.enabled = value;
			if (col == null && col2D == null) enabled = value;
		}
	}

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>A text field: keeps its value (validated as typed) and runs onSubmit on Submit.</summary>
public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
	}

	/// <summary>The input whose onSubmit is running.</summary>
	public static UIInput current;

	public Validation validation = Validation.None;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	bool mSelected;

	public string value
	{
		get { return mValue; }
		set { mValue = Validate(value ?? ""); }
	}

	/// <summary>Whether the field has the keyboard focus.</summary>
	public bool isSelected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	/// <summary>Ends the typing: runs onSubmit with <see cref="current"/> set to this input.</summary>
	public void Submit()
	{
		if (!gameObject.activeInHierarchy || current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = null;
		}
	}

	/// <summary>Drops the characters the validation refuses.</summary>
	string Validate(string text)
	{
		if (validation == Validation.None) return text;
		StringBuilder sb = new StringBuilder();
		bool dot = false;
		foreach (char c in text)
		{
			bool ok;
			switch (validation)
			{
				case Validation.Integer:
					ok = char.IsDigit(c) || (c == '-' && sb.Length == 0);
					break;
				case Validation.Float:
					ok = char.IsDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && !dot);
					if (c == '.') dot = true;
					break;
				default:
					ok = char.IsLetterOrDigit(c);
					break;
			}
			if (ok) sb.Append(c);
		}
		return sb.ToString();
	}
}

/// <summary>A drop-down list: its value is one of items; choosing one runs onChange with current set.</summary>
public class UIPopupList : MonoBehaviour
{
	/// <summary>The list whose onChange is running.</summary>
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (value == null || current == this) return;
			UIPopupList old = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = old;
			}
		}
	}
}

/// <summary>A bar whose value goes from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	[SerializeField] protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>A scroll view's bar; value is the scrolled share (0 to 1).</summary>
public class UIScrollBar : UISlider
{
}
