/*
 * Flies an object toward goalVector. Play calls Init, which places the object at the goal's depth,
 * optionally jitters its position and start angle, picks a wait time and schedules auto-destroy.
 * FixedUpdate then moves the object with Vector3.SmoothDamp, while Update spins it. When a
 * callback name is set, that callback is sent every physics step. Otherwise, the object is
 * destroyed or disabled once it is within 0.2 of the goal.
 */
using UnityEngine;


public class FlyingEffect : MonoBehaviour
{
	public Vector3 goalVector = new Vector3 (-2.7f, 5.7f, -06.0f);
	public bool isRotateY = true;
	public bool isRotateZ = true;
	public float autoDestroyTime = 5.0f;
	public Vector3 firstDirectionVector = Vector3.down;
	public float speed = 1.0f;
	public float waitTimeSpeed = 1.8f;
	public bool isAccelerate = true;
	public bool isRandomStartPosition = true;
	public bool isRandomStartAngle = true;
	
	public float waitTimeStart = 0.0f;
	public float waitTimeEnd = 0.0f;

	public bool isCloseDestroy = false;
	public bool isCloseDisable = false;

	public GameObject eventReceiver = null;
	public string closeCallbackFunctionName = string.Empty;
	/// <summary>
	/// Serves as the SmoothDamp velocity, which that call updates each step. Init seeds it from
	/// firstDirectionVector.
	/// </summary>
	private Vector3 directionVector = Vector3.zero;
	private float startTime = 0;
	
	private bool isPlay = false;

	


	public void Play ()
	{
		Init (transform.position);
		isPlay = true;
	}

	public void Init (Vector3 pos)
	{
		startTime = Time.time;

		// UIなら、サイズを調整する
		UISprite uiSprite = GetComponent<UISprite> ();
		if (uiSprite != null) {
			// For a UISprite, the object's scale is set to the atlas sprite's outer width and
			// height.
			UIAtlas.Sprite atlasSprite = uiSprite.GetAtlasSprite ();
			if (atlasSprite != null) {
				Vector3 scale	= new Vector3 (atlasSprite.outer.width, atlasSprite.outer.height, 1.0f);
				this.gameObject.transform.localScale = scale;
			}
		}

		transform.position				= new Vector3 (pos.x, pos.y, goalVector.z);

		if (isRandomStartPosition) {
			transform.position			= new Vector3 (transform.position.x + UnityEngine.Random.Range (-1.0f, 1.0f), transform.position.y + UnityEngine.Random.Range (-1.0f, 1.0f), transform.position.z);
		}
		directionVector					= firstDirectionVector;

		if (isRandomStartAngle) {
			// Random.Range with int arguments excludes the maximum, so the tilt is a whole number
			// of degrees from -15 to 15. This branch keeps the vector's original length, while the
			// else branch normalises it and halves it.
			Quaternion qua				= Quaternion.AngleAxis (UnityEngine.Random.Range (-15, 16), Vector3.forward);
			directionVector				= qua * directionVector;
		} else {
			directionVector.Normalize ();
			directionVector				*= 0.5f;
		}

		if (0.0f < waitTimeEnd) {
			// Replaces waitTimeEnd with a value drawn between waitTimeStart and the old end.
			// Calling Init again therefore draws from the already narrowed range.
			waitTimeEnd = UnityEngine.Random.Range (waitTimeStart, waitTimeEnd);
		}
		if (0.0f < autoDestroyTime) {
			Destroy (this.gameObject, autoDestroyTime);
		}
	}

	void Update ()
	{
		if (isPlay) {
			if (isRotateY) {
				transform.Rotate (Vector3.up * Time.deltaTime * 500.0f);
			}
			if (isRotateZ) {
				transform.Rotate (Vector3.forward * Time.deltaTime * 500.0f);
			}
		}
	}

	void FixedUpdate ()
	{
		if (isPlay) {
			float elapsedTime = Time.time - startTime;
			Vector3 temp			= goalVector - transform.position;

			// While a callback name is set, the message is sent on every FixedUpdate and the close
			// checks for destroy and disable are skipped.
			if (closeCallbackFunctionName != string.Empty) {
				if (eventReceiver != null) {
					eventReceiver.SendMessage(closeCallbackFunctionName);
				}
			} else {
				if (isCloseDestroy) {
					if (temp.magnitude < 0.2f) {
						Destroy (this.gameObject);
						return;
					}
				} else if (isCloseDisable) {
					if (temp.magnitude < 0.2f) {
						this.gameObject.SetActive (false);
						return;
					}
				}
			}

			float time				= waitTimeSpeed;
			if (isAccelerate) {
				if(waitTimeEnd < elapsedTime) {
					// Once elapsed time passes waitTimeEnd, the smooth time shrinks, so the object
					// speeds up. For example, with speed 1, waitTimeEnd 0.5 and elapsed 1.0: 1 -
					// 0.5*1.4 = 0.3. The result is clamped to between 0.0001 and speed. Before
					// that point, or with isAccelerate off, waitTimeSpeed is used.
					time					= speed - ((elapsedTime - waitTimeEnd) / 1.0f * speed * 1.4f);
					time 					= Mathf.Clamp (time, 0.0001f, speed);
				}
			}
		
			transform.position				= Vector3.SmoothDamp (transform.position, goalVector, ref directionVector, time);

		}
	}

	public void SetGoalVector (float x, float y, float z, float random)
	{
		// A positive random value jitters x and y within ±random. z is always taken exactly.
		if (0.0f < random) {
			goalVector.Set(UnityEngine.Random.Range (x - random, x + random), UnityEngine.Random.Range (y - random, y + random), z);
		} else {
			goalVector.Set(x, y, z);
		}
	}
}
