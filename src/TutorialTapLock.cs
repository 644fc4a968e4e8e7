using UnityEngine;

/// <summary>
/// The tutorial's input blocker (prefab Prefabs/Common/TapLockObject): while locked, its screen-wide collider takes
/// every tap except those inside the hole, the rect (left, top, width, height in its own space) of the control the
/// tutorial points at. A tap it takes while the hole is open (the chapter waits for that control) offers to skip the
/// tutorial. A network error lifts the lock for a while, so its popup can be answered.
/// </summary>
public class TutorialTapLock : MonoBehaviour
{
	public delegate UIPopup SkipTutorialPopupDelegate();

	private bool mLocked;
	private bool mHoleEnabled;
	private Rect mHoleRect;
	private bool mReleased;
	private SkipTutorialPopupDelegate mSkipTutorialPopup;
	private UIPopup mSkipPopup;

	public void ScreenLock(bool isLock)
	{
		mLocked = isLock;
		Refresh();
	}

	public void LockHoleEnabled(bool enable)
	{
		mHoleEnabled = enable;
	}

	public void SetHoleRect(float left, float top, float width, float height)
	{
		mHoleRect = new Rect(left, top - height, width, height);
	}

	/// <summary>
	/// Lifts the lock while release is true, and puts it back as it was when it is false.
	/// </summary>
	public void ReleaseTemporaryLock(bool release)
	{
		mReleased = release;
		Refresh();
	}

	public void SetSkipTutorialPopupDelegate(SkipTutorialPopupDelegate openPopup)
	{
		mSkipTutorialPopup = openPopup;
	}

	private void Refresh()
	{
		Collider blocker = collider;
		if (blocker != null)
		{
			blocker.enabled = mLocked && !mReleased;
		}
	}

	/// <summary>
	/// A tap the lock took beside the open hole (taps inside it reach the control under it): offers to skip the
	/// tutorial, once at a time. A chapter with no hole is moved on by any tap, and offers nothing.
	/// </summary>
	private void OnClick()
	{
		if (!mLocked || !mHoleEnabled || mReleased || mSkipTutorialPopup == null || mSkipPopup != null)
		{
			return;
		}
		mSkipPopup = mSkipTutorialPopup();
	}
}
