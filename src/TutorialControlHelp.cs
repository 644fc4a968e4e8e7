/*
 * Runs a looping control demonstration. While the object exists, player input is locked, the play
 * UI is hidden, and PlayLoop repeatedly animates a finger dragging from one character to another
 * while a scrolling guide line is drawn. Each pass then plays the attack and its damage effect.
 * Update keeps the guide line geometry and texture scroll in step with its scale tween. The close
 * button reports the step to the tutorial controller before destroying the object, whose OnDestroy
 * unlocks input and restores the UI.
 */
using UnityEngine;
using System.Collections;

public class TutorialControlHelp : MonoBehaviour
{
    public UIAnimationCharacter aniCharacter1;
    public UIAnimationCharacter aniCharacter2;
    public GameObject finger;
    public GameObject arrow;
    public GameObject damageEffect;
    public GameObject outCircle;
    public GameObject guideLine;
    public GameObject guideLineBack;	
    public GameObject guideArrow;
    public float expectedDistance = 300.0f;
	// Use for guide lines draw
	public float guideLineAccumTime;
	public Vector2 guideLineTexOffset;

	// Use this for initialization
    void Start()
    {
        BattleController.instance.UserControllLockWithoutNGUI(true);
        BattleController.instance.isOpenBattleMenu = true;
        BattleController.instance.ShowPlayUI(false);
        StartCoroutine(PlayLoop());
    }

    // Update is called once per frame
    void Update()
    {
		UpdateGuideLineDrawInfo();
    }

    void OnDestroy()
    {
        BattleController.instance.UserControllLockWithoutNGUI(false);
        BattleController.instance.isOpenBattleMenu = false;
        BattleController.instance.ShowPlayUI(true);
    }
	
	/// <summary>
	/// Runs only while both lines are active. Each line is offset by half its length along its up
	/// axis, so one end stays pinned at x = -40 or x = 40, and the arrow sits at the far end of the
	/// front line. The texture repeats once every 20 units of length: a length of 100 gives 5
	/// repeats.
	/// </summary>
	void UpdateGuideLineDrawInfo()
	{
		if (guideLine.activeSelf && guideLineBack.activeSelf )
		{
			guideLineAccumTime += Time.deltaTime;
			guideLineTexOffset.y = guideLineAccumTime / 1f;
			guideLine.transform.localPosition = new Vector3(-40f, 0f, 0f) + (guideLine.transform.up * (guideLine.transform.localScale.y / 2f));
			guideLine.transform.localScale = new Vector2(40, guideLine.transform.localScale.y);
			guideLineBack.transform.localPosition = new Vector3(40f, 0f, 0f) - (guideLineBack.transform.up * (guideLineBack.transform.localScale.y / 2f));
			guideLineBack.transform.localScale = new Vector2(40, guideLineBack.transform.localScale.y);
			guideArrow.transform.localPosition = new Vector3(-40f, 0f, 0f) + (guideLine.transform.up * (guideLine.transform.localScale.y ));
			guideLine.renderer.material.SetTextureScale("_MainTex", new Vector2(1f, guideLine.transform.localScale.y/20f));
			guideLine.renderer.material.SetTextureOffset("_MainTex", guideLineTexOffset);
			guideLineBack.renderer.material.SetTextureScale("_MainTex", new Vector2(1f, guideLine.transform.localScale.y/20f));
			guideLineBack.renderer.material.SetTextureOffset("_MainTex", guideLineTexOffset);
		}
		
	}

    IEnumerator PlayLoop()
    {
        TweenAlpha twAlpha = finger.GetComponent<TweenAlpha>();
        TweenScale twScale = finger.GetComponent<TweenScale>();
        TweenPosition twPos = finger.GetComponent<TweenPosition>();

        TweenPosition twPosCharacter1 = aniCharacter1.GetComponent<TweenPosition>();
        TweenPosition twPosCharacter2 = aniCharacter2.GetComponent<TweenPosition>();

        TweenScale twScaleOutCircle = outCircle.GetComponent<TweenScale>();

        TweenScale twScaleGuideLine = guideLine.GetComponent<TweenScale>();
        TweenScale twScaleGuideLineBack = guideLineBack.GetComponent<TweenScale>();
        
        // WaitForSeconds counts scaled time, so the time scale is forced to 1 for the waits below
        // to finish.
        Time.timeScale = 1f;
        // Loops until the object is destroyed, which stops the coroutine; one pass takes the
        // finger scale and move durations plus 2.1 s of fixed waits.
        while (true)
        {
            twScale.Play(true);
            twAlpha.Play(true);

            yield return new WaitForSeconds(twScale.duration);

            twPos.Play(true);

            aniCharacter1.PlayReadyAnimation();

            twScaleOutCircle.Play(true);

            yield return new WaitForSeconds(0.15f);
			guideLine.SetActive(true);
			guideLineBack.SetActive(true);
            twScaleGuideLine.Play(true);
			twScaleGuideLineBack.Play(true);
			guideArrow.SetActive(true);
            // Called directly so the lines are positioned on the frame they are activated; this
            // frame's Update ran while they were still inactive.
            UpdateGuideLineDrawInfo();

            yield return new WaitForSeconds(twPos.duration + 0.05f);

            twScale.Play(false);
            twAlpha.Play(false);

			yield return new WaitForSeconds(0.1f);
            aniCharacter1.PlayAnimationOnce("go", false);			
			
            twPosCharacter1.Play(true);
			yield return new WaitForSeconds(0.3f);			
			
            aniCharacter1.PlayAnimationOnce("attack", false);
            aniCharacter2.PlayAnimationOnce("damage", false);
            twPosCharacter2.Play(true);
            // The damage effect is placed at a fixed offset under this object and moved, with all
            // its children, onto the 2DGUI layer.
            GameObject go = EffectManager.PlayFxEffect(damageEffect, transform, new Vector3(-85, 45, -11));

            ChangeLayersRecursively(go.transform, "2DGUI");

            yield return new WaitForSeconds(1f);

            // Rewinds the tweens and hides the guides so the next pass starts from the same state.
            twPos.Reset();

            twScaleOutCircle.Reset();
            twScaleGuideLine.Reset();
            twScaleGuideLineBack.Reset();

			guideLine.SetActive(false);
			guideLineBack.SetActive(false);
			guideArrow.SetActive(false);
            twPosCharacter1.Reset();
            twPosCharacter2.Reset();

            aniCharacter1.PlayIdleAnimation();
            aniCharacter2.PlayIdleAnimation();

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OnClickCloseBtn()
    {
        // Reports the close to the tutorial controller when one exists; Destroy then triggers
        // OnDestroy, which unlocks input.
        if (BattleController.instance.tutorialController != null)
        {
            BattleController.instance.tutorialController.ClearCheck(TutorialData.ClearCheckTiming.IntroCloseControllHelp);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Depth-first: the object and every descendant get the same layer.
    /// </summary>
    public void ChangeLayersRecursively(Transform trans, string name)
    {
        trans.gameObject.layer = LayerMask.NameToLayer(name);
        foreach (Transform child in trans)
        {
            ChangeLayersRecursively(child, name);
        }
    }
}
