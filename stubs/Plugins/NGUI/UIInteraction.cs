// Stand-in for NGUI 2.x (Tasharen): the event camera and the controls that answer its messages
// (OnClick, OnPress, OnDrag, OnDrop, OnSelect, OnInput sent to the tapped object).
using System.Collections.Generic;
using UnityEngine;

/// <summary>NGUI's event camera: the UI cameras, the last hit and Notify, which sends an event message to an object.</summary>
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> s_List = new List<UICamera>();

	/// <summary>What the last touch hit; nothing when no ray was cast.</summary>
	public static RaycastHit lastHit;

	/// <summary>The camera of the first live UICamera.</summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in s_List)
				if (c != null && c.enabled && c.gameObject.activeInHierarchy)
					return c.GetComponent<Camera>();
			return null;
		}
	}

	/// <summary>The camera that sends the current event.</summary>
	public static Camera currentCamera { get { return mainCamera; } }

	/// <summary>Sends the event message (OnClick, OnPress, ...) with its argument to the object's scripts.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	void Awake()
	{
		s_List.Add(this);
	}

	void OnDestroy()
	{
		s_List.Remove(this);
	}
}

/// <summary>Turns the event messages of its object into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

	/// <summary>The listener of the object, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = NGUITools.Find<UIEventListener>(go);
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

/// <summary>Sends functionName to target (or its own object) when its trigger event arrives.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }
	void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }
	void OnHover(bool isOver) { if (enabled && trigger == (isOver ? Trigger.OnMouseOver : Trigger.OnMouseOut)) Send(); }
	void OnPress(bool isPressed) { if (enabled && trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	/// <summary>Calls functionName with this button's object as the argument.</summary>
	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
			return;
		GameObject to = target != null ? target : gameObject;
		if (!includeChildren)
		{
			to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			return;
		}
		foreach (Transform t in to.GetComponentsInChildren<Transform>())
			t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>NGUI checkbox: a click toggles isChecked; radio groups share radioButtonRoot.</summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	public static UICheckbox current;

	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	/// <summary>In a radio group without optionCanBeNone a checked box cannot be cleared directly.</summary>
	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Awake()
	{
		// A group root holds the group's boxes; the blank child a placeholder gets for the field stands for none (a plain checkbox).
		if (radioButtonRoot != null && radioButtonRoot.parent == transform && radioButtonRoot.name == "radioButtonRoot")
			radioButtonRoot = null;
		mChecked = startsChecked;
		if (checkSprite != null)
			checkSprite.alpha = mChecked ? 1f : 0f;
	}

	void Start()
	{
		if (eventReceiver == null)
			eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!mStarted)
		{
			mChecked = startsChecked = state;
			if (checkSprite != null)
				checkSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mChecked == state)
			return;
		if (radioButtonRoot != null && state)
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot)
					cb.Set(false);
		mChecked = state;
		if (checkSprite != null)
			checkSprite.alpha = state ? 1f : 0f;
		current = this;
		if (onStateChange != null)
			onStateChange(state);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
		current = null;
	}
}

/// <summary>NGUI text input: holds the text; typed text arrives as OnInput, a new line submits.</summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public static UIInput current;

	public UILabel label;
	public int maxChars = 0;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";

	/// <summary>The text, cut to maxChars when that is set.</summary>
	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars)
				mText = mText.Substring(0, maxChars);
			if (label != null)
				label.text = mText;
		}
	}

	/// <summary>Typed characters: appended up to maxChars; backspace deletes; a new line submits.</summary>
	void OnInput(string input)
	{
		string s = mText;
		foreach (char c in input)
		{
			if (c == '\b')
			{
				if (s.Length > 0)
					s = s.Substring(0, s.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				text = s;
				Submit();
			}
			else if (c >= ' ' && (maxChars <= 0 || s.Length < maxChars))
				s += c;
		}
		text = s;
	}

	void Submit()
	{
		current = this;
		if (onSubmit != null)
			onSubmit(mText);
		GameObject to = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
			to.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		current = null;
	}
}

/// <summary>NGUI slider: a 0..1 value, optionally in steps, that scales its foreground and reports changes.</summary>
public class UISlider : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnValueChange(float val);

	public static UISlider current;

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public int numberOfSteps = 0;
	public OnValueChange onValueChange;

	[SerializeField] float rawValue = 1f;
	Vector3 mFullSize = Vector3.zero;

	public float sliderValue
	{
		get
		{
			float v = rawValue;
			if (numberOfSteps > 1)
				v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return v;
		}
		set { Set(value, false); }
	}

	void Awake()
	{
		if (foreground != null)
			mFullSize = foreground.localScale;
	}

	void Start()
	{
		Set(rawValue, true);
	}

	void Set(float input, bool force)
	{
		float before = sliderValue;
		rawValue = Mathf.Clamp01(input);
		float after = sliderValue;
		if (!force && before == after)
			return;
		if (foreground != null && mFullSize != Vector3.zero)
			foreground.localScale = direction == Direction.Horizontal
				? new Vector3(mFullSize.x * after, mFullSize.y, mFullSize.z)
				: new Vector3(mFullSize.x, mFullSize.y * after, mFullSize.z);
		current = this;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null)
			onValueChange(after);
		current = null;
	}
}

/// <summary>NGUI scroll bar: a 0..1 position and the visible part's size.</summary>
public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;

	public OnScrollBarChange onChange;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mScroll)
				return;
			mScroll = v;
			if (onChange != null)
				onChange(this);
		}
	}

	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}

/// <summary>NGUI image button: shows the normal, hover, pressed or disabled sprite on its target.</summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	bool mEnabled = true;

	/// <summary>Whether it takes touches: its collider's enabled state, as NGUI disables buttons through the collider.</summary>
	public bool isEnabled
	{
		get
		{
			Collider col = NGUITools.Find<Collider>(gameObject);
			return col != null ? col.enabled : mEnabled;
		}
		set
		{
			Collider col = NGUITools.Find<Collider>(gameObject);
			if (col != null)
				col.enabled = value;
			mEnabled = value;
			UpdateImage();
		}
	}

	void OnEnable()
	{
		UpdateImage();
	}

	void UpdateImage()
	{
		if (target != null)
			SetSprite(isEnabled ? normalSprite : disabledSprite);
	}

	void OnHover(bool isOver)
	{
		if (isEnabled && target != null)
			SetSprite(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (isEnabled && target != null)
			SetSprite(pressed ? pressedSprite : normalSprite);
	}

	void SetSprite(string sprite)
	{
		if (!string.IsNullOrEmpty(sprite))
		{
			target.spriteName = sprite;
			target.MakePixelPerfect();
		}
	}
}

/// <summary>NGUI button scale: scales its target up while pressed.</summary>
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mStarted = false;

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		if (tweenTarget == null)
			tweenTarget = transform;
		if (!mStarted)
		{
			mStarted = true;
			mScale = tweenTarget.localScale;
		}
		TweenScale.Begin(tweenTarget.gameObject, duration, isPressed ? Vector3.Scale(mScale, pressed) : mScale).method = UITweener.Method.EaseInOut;
	}
}

/// <summary>Lets drags that start on its object scroll the draggable panel above it.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;

	void Start()
	{
		if (draggablePanel == null)
			draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (enabled && draggablePanel != null)
			draggablePanel.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && draggablePanel != null)
			draggablePanel.Drag(delta);
	}
}

/// <summary>Puts the localized string of key on its label (or sprite name) when started or enabled; enable false keeps the text set by code.</summary>
public class UILocalize : MonoBehaviour
{
	public string key;
	public bool enable = true;

	bool mStarted = false;

	void OnEnable()
	{
		if (mStarted)
			Localize();
	}

	void Start()
	{
		mStarted = true;
		Localize();
	}

	public void Localize()
	{
		if (!enable || string.IsNullOrEmpty(key) || Localization.instance == null)
			return;
		string val = Localization.instance.Get(key);
		UILabel lbl = NGUITools.Find<UILabel>(gameObject);
		if (lbl != null)
		{
			lbl.text = val;
			return;
		}
		UISprite sp = NGUITools.Find<UISprite>(gameObject);
		if (sp != null)
			sp.spriteName = val;
	}
}
