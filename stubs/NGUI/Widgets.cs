// Stand-in for the NGUI widget library: the widgets (UIRect, UIWidget, UILabel, UI2DSprite, UI2DSpriteAnimation).
// Nothing is drawn; a widget keeps its size, depth, colour and anchors.
using UnityEngine;

/// <summary>Base of widgets and panels: alpha and the four side anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a point at <c>relative</c> (0 = left/bottom, 1 = right/top) of the target plus <c>absolute</c> pixels.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public bool isAnchored
	{
		get
		{
			return (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null ||
			        topAnchor.target != null);
		}
	}

	/// <summary>Takes the anchors' targets anew and applies them.</summary>
	public void ResetAnchors()
	{
		UpdateAnchors();
	}

	/// <summary>Applies the anchors: a side pair anchored to sized targets sets the width or height.</summary>
	public void UpdateAnchors()
	{
		if (isAnchored) OnAnchor();
	}

	protected virtual void OnAnchor()
	{
	}

	/// <summary>Anchors are kept up to date every frame, as NGUI does by default.</summary>
	protected virtual void Update()
	{
		if (isAnchored) OnAnchor();
	}

	/// <summary>The size of an anchor target: a widget's size, a clipped panel's clip size, otherwise the screen.</summary>
	internal static bool GetTargetSize(Transform target, out Vector2 size)
	{
		size = Vector2.zero;
		if (target == null) return false;
		UIWidget w = target.GetComponent<UIWidget>();
		if (w != null)
		{
			size = new Vector2(w.width, w.height);
			return true;
		}
		UIPanel p = target.GetComponent<UIPanel>();
		if (p != null && p.baseClipRegion.z > 0f && p.baseClipRegion.w > 0f)
		{
			size = new Vector2(p.baseClipRegion.z, p.baseClipRegion.w);
			return true;
		}
		if (p != null || target.GetComponent<UIRoot>() != null)
		{
			size = new Vector2(Screen.width, Screen.height);
			return true;
		}
		return false;
	}
}

/// <summary>A rectangle of the UI with a size, depth and colour.</summary>
public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	const int MinSize = 2;

	/// <summary>Width divided by height, as set on the widget.</summary>
	public float aspectRatio = 1f;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < MinSize ? MinSize : value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < MinSize ? MinSize : value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Fits the box collider to the widget; colliders take no size here, input goes by object.</summary>
	public void ResizeCollider()
	{
	}

	/// <summary>Asks for a redraw; nothing is drawn here.</summary>
	public void MarkAsChanged()
	{
	}

	protected override void OnAnchor()
	{
		Vector2 ls, rs, bs, ts;
		if (GetTargetSize(leftAnchor.target, out ls) && GetTargetSize(rightAnchor.target, out rs))
		{
			float left = leftAnchor.relative * ls.x + leftAnchor.absolute;
			float right = rightAnchor.relative * rs.x + rightAnchor.absolute;
			width = Mathf.RoundToInt(right - left);
		}
		if (GetTargetSize(bottomAnchor.target, out bs) && GetTargetSize(topAnchor.target, out ts))
		{
			float bottom = bottomAnchor.relative * bs.y + bottomAnchor.absolute;
			float top = topAnchor.relative * ts.y + topAnchor.absolute;
			height = Mathf.RoundToInt(top - bottom);
		}
	}
}

/// <summary>A text widget; it keeps its text, font and size.</summary>
public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Font mTrueTypeFont;

	/// <summary>The text shown; never null.</summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set { mTrueTypeFont = value; }
	}
}

/// <summary>A widget showing a Unity sprite.</summary>
public class UI2DSprite : UIWidget
{
	[SerializeField] Sprite mSprite;
	[SerializeField] Material mMat;

	public Sprite sprite2D
	{
		get { return mSprite; }
		set { mSprite = value; }
	}

	public Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>The sprite's texture, else the material's.</summary>
	public Texture mainTexture
	{
		get
		{
			if (mSprite != null) return mSprite.texture;
			return mMat != null ? mMat.mainTexture : null;
		}
	}
}

/// <summary>Plays a list of sprites on the UI2DSprite of its object.</summary>
public class UI2DSpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int framerate = 20;
	public bool loop = true;
	public Sprite[] frames;

	UI2DSprite mSprite;
	int mIndex;
	float mUpdate;

	protected virtual void Start()
	{
		mSprite = GetComponent<UI2DSprite>();
	}

	protected virtual void Update()
	{
		if (frames == null || frames.Length < 2 || framerate == 0 || mSprite == null) return;
		mUpdate += Time.deltaTime;
		float step = 1f / Mathf.Abs(framerate);
		if (mUpdate < step) return;
		mUpdate = 0f;
		int next = mIndex + 1;
		if (next >= frames.Length)
		{
			if (!loop)
			{
				enabled = false;
				return;
			}
			next = 0;
		}
		mIndex = next;
		mSprite.sprite2D = frames[mIndex];
	}
}
