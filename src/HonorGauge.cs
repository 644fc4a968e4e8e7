/*
 * Shows the user's honor in a label and, when the stored value changes, counts the label toward it
 * over several frames instead of jumping. Start seeds the label and starts the polling coroutine,
 * and OnEnable restarts it after the object is reactivated.
 */
using System.Collections;
using UnityEngine;

// 영웅 HUD 화면 상단의 획득한 명성 표시
public class HonorGauge : MonoBehaviour
{
    UILabel		_labelHonor;
    int         _honor;                 // 현재 명성
	// 명성 표시 속도 조절
	public	int			step = 17;

    void Start()
    {
        _labelHonor = transform.FindChild("LabelHonor").GetComponent<UILabel>();

        if(UserDB.instance)
        {
            _honor = UserDB.instance.honor;
		    // 명성 수치 가독성 향상을 위해 1000단위마다 컴머 입력
		    _labelHonor.text = string.Format("{0:n0}", _honor);
            StartCoroutine(UpdateData());
        }
    }

    void OnEnable()
    {
        // On the first activation OnEnable runs before Start, so the null label check leaves the
        // first start of the coroutine to Start.
        if(UserDB.instance && _labelHonor)
        {
            StopCoroutine(UpdateData());
            StartCoroutine(UpdateData());
        }
    }

    IEnumerator UpdateData()
    {
        // Local copy of the shown value; it starts equal to _honor, so nothing animates until
        // honor changes.
        int honorInLabel = _honor;

        while (true)
        {
            bool bChanged = false;

            if(UserDB.instance.honor != _honor)
            {
                bChanged = true;
                _honor = UserDB.instance.honor;
            }

            if (bChanged)
            {
                while(_honor != honorInLabel)
                {
                    if(_honor > honorInLabel)
                    {
						// Clamped so the last step lands exactly: going from 100 to 150 with step
						// 17 shows 117, 134 and then 150, one value per frame.
						honorInLabel = Mathf.Min(honorInLabel + step, _honor);
                    }
                    else
                    {
						honorInLabel = Mathf.Max(honorInLabel - step, _honor);
                    }

					// 명성 수치 가독성 향상을 위해 1000단위마다 컴머 입력
					_labelHonor.text = string.Format("{0:n0}", honorInLabel);
                    yield return null;
                }
            }

            yield return null;
        }
    }
}
