// Stand-in for the NGUI widget library: drag and drop (UIDragDropItem, UIDragDropContainer, UIDragDropRoot).
// A host drags an item onto a target by sending the item OnPress(true) and OnDragStart, setting
// UICamera.hoveredObject to the target, then sending the item OnDragEnd and OnPress(false):
// OnDragStart -> StartDragging -> OnDragDropStart; OnDragEnd -> OnDragDropRelease(hovered object) -> OnDragDropEnd.
using System.Collections.Generic;
using UnityEngine;

/// <summary>An object the player can drag. Subclasses override the protected virtual steps, as with NGUI.</summary>
public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction
	{
		None,
		Horizontal,
		Vertical,
		PressAndHold,
	}

	/// <summary>The items being dragged now.</summary>
	public static List<UIDragDropItem> draggedItems = new List<UIDragDropItem>();

	public Restriction restriction = Restriction.None;
	/// <summary>Drag a copy, leaving the original in place; the copy is destroyed on release.</summary>
	public bool cloneOnDrag = false;
	/// <summary>With PressAndHold, how long the press must last before the drag starts.</summary>
	public float pressAndHoldDelay = 1f;
	public bool interactable = true;

	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected Collider2D mCollider2D;
	protected UIButton mButton;
	protected UIRoot mRoot;
	protected UIGrid mGrid;
	protected bool mPressed;
	protected bool mDragging;
	protected float mDragStartTime;

	protected virtual void Start()
	{
		Init();
	}

	void Init()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
		mButton = GetComponent<UIButton>();
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!interactable) return;
		if (isPressed)
		{
			if (!mPressed)
			{
				mPressed = true;
				mDragStartTime = RealTime.time + pressAndHoldDelay;
			}
		}
		else
		{
			mPressed = false;
		}
	}

	protected virtual void Update()
	{
		if (restriction == Restriction.PressAndHold && mPressed && !mDragging && mDragStartTime < RealTime.time)
		{
			StartDragging();
		}
	}

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled) return;
		// A press-and-hold item starts from Update once held long enough.
		if (restriction == Restriction.PressAndHold) return;
		StartDragging();
	}

	/// <summary>Starts the drag on this item, or on a copy of it with cloneOnDrag.</summary>
	protected virtual void StartDragging()
	{
		if (!interactable || mDragging) return;
		if (cloneOnDrag)
		{
			mPressed = false;
			GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			item.mPressed = true;
			item.mDragging = true;
			item.OnClone(gameObject);
			item.OnDragDropStart();
			// The touch goes on with the copy; the original sees its press end.
			UICamera.Notify(gameObject, "OnPress", false);
		}
		else
		{
			mDragging = true;
			OnDragDropStart();
		}
	}

	/// <summary>Called on the copy with the original it was made from.</summary>
	protected virtual void OnClone(GameObject original)
	{
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!interactable || !mDragging || !enabled) return;
		OnDragDropMove(delta);
	}

	protected virtual void OnDragEnd()
	{
		if (!interactable || !enabled) return;
		StopDragging(UICamera.hoveredObject);
	}

	/// <summary>Ends the drag over the object (or none): release, then end.</summary>
	public void StopDragging(GameObject go)
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(go);
		OnDragDropEnd();
	}

	/// <summary>The drag begins: the collider goes off and the item moves under UIDragDropRoot, if there is one.</summary>
	protected virtual void OnDragDropStart()
	{
		if (mTrans == null) Init();
		if (!draggedItems.Contains(this)) draggedItems.Add(this);
		SetTouchable(false);
		mParent = mTrans.parent;
		mRoot = NGUITools.FindInParents<UIRoot>(mParent);
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		Vector3 pos = mTrans.localPosition;
		pos.z = 0f;
		mTrans.localPosition = pos;
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
		NGUITools.MarkParentAsChanged(gameObject);
		if (mGrid != null) mGrid.repositionNow = true;
	}

	/// <summary>The item follows the touch.</summary>
	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	/// <summary>
	/// The item was dropped on surface (null if none): it moves into the UIDragDropContainer the surface is in,
	/// else back under its parent; a copy is destroyed.
	/// </summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (mTrans == null) Init();
		if (cloneOnDrag)
		{
			NGUITools.Destroy(gameObject);
			return;
		}
		SetTouchable(true);
		// Dropped on a container, the item moves into it; otherwise it goes back where it came from.
		UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
		if (container != null)
		{
			mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
			Vector3 pos = mTrans.localPosition;
			pos.z = 0f;
			mTrans.localPosition = pos;
		}
		else
		{
			mTrans.parent = mParent;
		}
		mParent = mTrans.parent;
		mGrid = NGUITools.FindInParents<UIGrid>(mParent);
		NGUITools.MarkParentAsChanged(gameObject);
		if (mGrid != null) mGrid.repositionNow = true;
	}

	/// <summary>The drag is over.</summary>
	protected virtual void OnDragDropEnd()
	{
		draggedItems.Remove(this);
	}

	void SetTouchable(bool on)
	{
		if (mButton != null) mButton.isEnabled = on;
		else if (mCollider != null) mCollider.enabled = on;
		else if (mCollider2D != null) mCollider2D.enabled = on;
	}
}

/// <summary>A place items can be dropped into: they become children of reparentTarget, or of this object.</summary>
public class UIDragDropContainer : MonoBehaviour
{
	[HideInInspector] public Transform reparentTarget;
}

/// <summary>Dragged items are moved under the object holding this while they are dragged.</summary>
public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	protected virtual void OnEnable()
	{
		root = transform;
	}

	protected virtual void OnDisable()
	{
		if (root == transform) root = null;
	}
}
