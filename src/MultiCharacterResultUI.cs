/*
 * Shows a grid of characters obtained together and reveals them one at a time. Awake builds one
 * OpenCharacterItem per entry of childPosition. UpdateCharacterList fills those items and starts
 * the StartDramatic coroutine, which advances currentIndex through the grid. A character found in
 * newGetList pauses the sequence and hands it to the shared OpenCharacterHilight; closing that
 * highlight runs OnCloseHighlight, which moves past the character and restarts the coroutine. The
 * skip button, or reaching the end, finalizes every item, enables their colliders and shows the
 * close and unit-management buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiCharacterResultUI : MonoBehaviour {
	/// <summary>
	/// Fixed pause after starting each non-new item's reveal. It does not wait for the item's
	/// coroutine, so a grade 2 item, whose reveal takes 0.73+0.5+1+0.2 = 2.43 s, is still finishing
	/// when the next one starts.
	/// </summary>
	private const float characterDramaticTime = 2.2f;

	public BoxCollider bgBoxCollider;
	public GameObject closeBtn;
	public GameObject unitmgrBtn;

	public GameObject prefabChild;
	public GameObject row0;
	public GameObject row1;
	/// <summary>
	/// One item per childPosition entry, in reveal order; indexes match the list passed to
	/// UpdateCharacterList.
	/// </summary>
	OpenCharacterItem[] childs;
	/// <summary>
	/// X positions of the items; its length sets how many items the grid has.
	/// </summary>
	[SerializeField] float[] childPosition;
	[SerializeField] OpenCharacterHilight characterHighlight;
	[SerializeField] GameObject closeHighlight;
	[SerializeField] GameObject skipBtn;
	[SerializeField] UITweener highlightBgTween;
	/// <summary>
	/// True once the reveal has finished or was skipped; it guards the skip button and keeps
	/// onEndHilight from showing the close prompt.
	/// </summary>
	bool skipdramatic = false;
	private List<long> newGetList;
	void Awake() {
		childs = new OpenCharacterItem[childPosition.Length];
		for (var i = 0; i < childPosition.Length; ++i) {
			// Indexes 0 to 4 go on the first row, 5 and up on the second.
			GameObject parent = (i > 4) ? row1 : row0;
			AddChild(i, childPosition[i], -94.0f, parent);
		}
		characterHighlight.gameObject.SetActive(false);
		// The highlight calls back here when its own animation finishes, whether it played out or
		// was fast-forwarded.
		characterHighlight.endDramaticCallback = onEndHilight;
		closeHighlight.SetActive(false);
		skipBtn.SetActive(true);
	}

	/// <summary>
	/// Instantiates prefabChild under parent, named by its index. Clicks stay off until the whole
	/// sequence ends, and autoClickEnable false keeps the item's own reveal from enabling its
	/// collider early.
	/// </summary>
	void AddChild(int i, float x, float y, GameObject parent) {
		var go = NGUITools.AddChild(parent, prefabChild);
		go.name = i.ToString();

		var script = go.GetComponent<OpenCharacterItem>();

		var tr = go.transform;

		tr.localPosition = new Vector3(x, y, 0);
		tr.localScale = new Vector3(0.82f, 0.82f, 1f);

		script.collider.enabled = false;
		script.autoClickEnable = false;
		childs[i] = script;
	}
    public GameObject openrecBtn;
    /// <summary>
    /// Stops an ongoing recording and offers the upload popup once it has stopped; does nothing
    /// when recording is disabled or idle.
    /// </summary>
    public void OnOpenRec()
    {
        if (OpenRecInstance.instance.enableRecord && OpenRecInstance.instance.IsRecording())
        {
            OpenRecInstance.instance.AutoStopRecording(OnStopedRecording);
        
        }
        
    }
    void OnStopedRecording()
    {
        OpenRecInstance.instance.ShowPopupUpload(null);
        
    }
    void Start() {
       skipdramatic = false;
		closeBtn.SetActive(false);
		unitmgrBtn.SetActive(false);
	}

    public uialigner resultButton;

	/// <summary>
	/// list must hold at least childs.Length ids, since each child reads list[i]; extra entries are
	/// ignored. A null newGetList marks nothing as new and never opens the highlight.
	/// </summary>
	public void UpdateCharacterList(List<long> list, List<long> newGetList) {
		this.newGetList = newGetList;
		for (var i = 0; i < childs.Length; ++i) {
			var isNew = newGetList != null && newGetList.Contains(list[i]);

			childs[i].SetInfo(list[i], isNew, false);

		}
		currentIndex = 0;
		StartCoroutine(StartDramatic());
	}
	/// <summary>
	/// Index of the item being revealed: -1 before any list is set, childs.Length once the reveal
	/// is over, which turns OnCloseHighlight into a no-op.
	/// </summary>
	int currentIndex = -1;
	IEnumerator StartDramatic() {
		while (currentIndex < childs.Length) {
			var item = childs[currentIndex];
			bool isNewGet = newGetList != null && newGetList.Contains(item.characterSrl);

			// A new character is not animated in the grid. The loop stops here with yield break
			// and resumes only through OnCloseHighlight, which first puts this item in its final
			// state.
			if (isNewGet) {

				yield return new WaitForSeconds(0.5f);
				skipBtn.SetActive(false);
				//highlight
				characterHighlight.gameObject.SetActive(true);
				characterHighlight.StartDramatic(item.characterSrl, true);
				highlightBgTween.Reset();
				highlightBgTween.Play(true);
				yield break;
			} else {
				item.StartDramatic();
				yield return new WaitForSeconds(characterDramaticTime);
				++currentIndex;
			}
		}
		// 연출 종료
		skipdramatic = true;

		// Reached only after every index has been passed; mirrors EndDramatic except for per-item
		// finalization, since each item already ran its reveal.
		for (var i = 0; i < childs.Length; ++i) {
			childs[i].collider.enabled = true;
		}
		closeBtn.SetActive(true);
		unitmgrBtn.SetActive(true);
		skipBtn.SetActive(false);
        characterHighlight.gameObject.SetActive(false);
        closeHighlight.SetActive(false);
        // The recording button appears only when a video has finished and recording is in
        // automatic mode.
        bool enablerec = OpenRecInstance.instance.hasfinshedvideo && OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
        openrecBtn.SetActive(enablerec);
		resultButton.Refresh();
	}

	void onEndHilight() {
		// After a skip the close prompt must stay hidden.
		if (!skipdramatic) {
			closeHighlight.SetActive(true);
		}
	}

	void OnCloseHighlight() {
		skipBtn.SetActive(true);
		closeHighlight.SetActive(false);
		characterHighlight.gameObject.SetActive(false);
		// Handles a close that arrives after a skip, when currentIndex already equals
		// childs.Length.
		if (currentIndex < 0 || childs.Length <= currentIndex) {
			return;
		}
		childs[currentIndex].EndDramatic();
		++currentIndex;
		StartCoroutine(StartDramatic());
	}

	/// <summary>
	/// Jumps every item to its revealed state, stopping its running reveal coroutine first so it no
	/// longer changes the item afterwards.
	/// </summary>
	void EndDramatic() {
		for (int i = 0; i < childs.Length; i++) {
			childs[i].StopAllCoroutines();
			childs[i].EndDramatic();
			childs[i].collider.enabled = true;
		}
		currentIndex = childs.Length;
		skipdramatic = true;
		closeBtn.SetActive(true);
		unitmgrBtn.SetActive(true);
		skipBtn.SetActive(false);
		characterHighlight.gameObject.SetActive(false);
		closeHighlight.SetActive(false);
        bool enablerec = OpenRecInstance.instance.hasfinshedvideo && OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
        openrecBtn.SetActive(enablerec);
		resultButton.Refresh();
	}



	void OnSkipBtnClick(GameObject sender) {
		if (!skipdramatic) {
			// Stops the StartDramatic loop before EndDramatic moves currentIndex to the end.
			StopAllCoroutines();
			EndDramatic();
		}
	}
	void OnBgClick(GameObject sender) {
		// A background click fast-forwards a highlight that is still animating; otherwise it is
		// ignored.
		if (!characterHighlight.gameObject.activeSelf || characterHighlight.isSkipDramatic) {
			return;
		}
		characterHighlight.EndDramatic();
	}

	/// <summary>
	/// Editor helper that copies the items' current x positions back into childPosition after they
	/// have been arranged by hand.
	/// </summary>
	[ContextMenu("Load child Pos")]
	void _LoadChildren() {
		childPosition = new float[childs.Length];
		for (int i = 0; i < childs.Length; i++) {
			childPosition[i] = childs[i].transform.localPosition.x;
		}
	}
}
