// Stand-in for the NGUI widget library: layout (UIRoot, UIPanel, UIGrid, UIScrollView, UIDragScrollView, UICenterOnChild).
// Positions are kept in the transforms as NGUI would set them; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The root of a UI; every enabled root is in <see cref="list"/>.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}
}

/// <summary>A panel: alpha and clipping of the widgets below it.</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>Clip centre (x, y) and size (z, w); a zero size clips nothing.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Offset of the clip region, moved against the panel's position while it scrolls.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Rebuilds the draw calls; nothing is drawn here.</summary>
	public void Refresh()
	{
	}
}

/// <summary>Places its children in cells of cellWidth by cellHeight, in rows (or columns) of maxPerLine.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Cells per row (or column); 0 puts all in one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children are left out of the list and the layout.</summary>
	public bool hideInactive = false;
	/// <summary>Set to reposition in the next Update.</summary>
	public bool repositionNow = false;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow) Reposition();
	}

	/// <summary>The children in layout order (sibling order unless sorted).</summary>
	public virtual List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; i++)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		return list;
	}

	/// <summary>The child at that place of <see cref="GetChildList"/>, or null.</summary>
	public Transform GetChild(int index)
	{
		List<Transform> list = GetChildList();
		return index >= 0 && index < list.Count ? list[index] : null;
	}

	public virtual void Reposition()
	{
		repositionNow = false;
		ResetPosition(GetChildList());
	}

	/// <summary>Puts each child at its cell: x to the right, y downwards, z kept.</summary>
	protected virtual void ResetPosition(List<Transform> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int cell = maxPerLine > 0 ? i % maxPerLine : i;
			Transform t = list[i];
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * cell, -cellHeight * line, z)
				: new Vector3(cellWidth * line, -cellHeight * cell, z);
		}
	}
}

/// <summary>A draggable area holding a panel; it tells when the player starts and stops dragging it.</summary>
public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;

	UIPanel mPanel;

	/// <summary>The panel on the scroll view's object (added if the object lacks one, as NGUI requires it).</summary>
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
			{
				mPanel = GetComponent<UIPanel>();
				if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			}
			return mPanel;
		}
	}

	/// <summary>A drag on the scroll view (through a child's UIDragScrollView) begins.</summary>
	public void DragStart()
	{
		if (onDragStarted != null) onDragStarted();
	}

	/// <summary>The drag ends with the touch over the object: onDragFinished, then a UICenterOnChild below centres the child nearest to it.</summary>
	public void DragEnd(GameObject over)
	{
		if (onDragFinished != null) onDragFinished();
		UICenterOnChild center = GetComponentInChildren<UICenterOnChild>();
		if (center != null && over != null) center.CenterOn(center.Nearest(over.transform.position));
	}
}

/// <summary>Passes the drags on its object (which has a collider, as NGUI needs) to the scroll view above it.</summary>
public class UIDragScrollView : MonoBehaviour
{
	UIScrollView mScrollView;

	void OnDragStart()
	{
		mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView != null) mScrollView.DragStart();
	}

	void OnDragEnd()
	{
		if (mScrollView != null) mScrollView.DragEnd(UICamera.hoveredObject);
	}
}

/// <summary>Centres the scroll view above on one of this object's children by springing the panel there.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	/// <summary>Called with the child as soon as centring on it begins.</summary>
	public OnCenterCallback onCenter;
	/// <summary>Called when the panel has arrived.</summary>
	public SpringPanel.OnFinished onFinished;

	public void CenterOn(Transform target)
	{
		if (target == null) return;
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		Transform panelTrans = scrollView != null ? scrollView.transform : transform.parent;
		if (panelTrans != null)
		{
			UIPanel panel = scrollView != null ? scrollView.panel : panelTrans.GetComponent<UIPanel>();
			// The target's place in the panel's space (positions summed up the chain), against the clip centre.
			Vector3 offset = Vector3.zero;
			for (Transform t = target; t != null && t != panelTrans; t = t.parent) offset += t.localPosition;
			if (panel != null) offset -= new Vector3(panel.clipOffset.x + panel.baseClipRegion.x, panel.clipOffset.y + panel.baseClipRegion.y, 0f);
			offset.z = 0f;
			SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
		}
		if (onCenter != null) onCenter(target.gameObject);
	}

	/// <summary>The active child nearest to the world point, or null.</summary>
	public Transform Nearest(Vector3 point)
	{
		Transform nearest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			float d = (t.position - point).sqrMagnitude;
			if (t.gameObject.activeSelf && d < best)
			{
				best = d;
				nearest = t;
			}
		}
		return nearest;
	}
}
