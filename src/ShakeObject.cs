/*
 * Shakes an object sideways and pulses its scale with a sine wave that fades out over shakeTime
 * seconds. Shake starts it. Update drives it each frame and then loops or calls Stop. Stop puts
 * back the saved position and scale.
 */
using UnityEngine;

public class ShakeObject : MonoBehaviour
{
    public float xPositionShake = 5.0f;
    public float scaleShake;
    public float shakeTime = 1.0f;
    public int shakeSpeed = 50;
    public bool isLoop;
    public bool isStartAtOnce;
    public bool isRandomShake;

    private Vector2 originalPos;
    private Vector2 originalScale;
    private float shakeCurTime;

    public bool isPlaying { get; private set; }

    // Use this for initialization
    void Start()
    {
        isPlaying = false;
        originalPos = transform.position;
        originalScale = transform.localScale;

        if (isRandomShake)
        {
            // Random mode varies duration and speed by up to 20% either way, once at start.
            shakeTime *= Random.Range(0.8f, 1.2f);
            shakeSpeed = (int)(shakeSpeed * Random.Range(0.8f, 1.2f));
        }

        if (isStartAtOnce)
        {
            Shake();
        }
    }

    public void SaveCurrentTransformToOrigianl()
    {
        originalPos = transform.position;
        originalScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying)
        {
            if (shakeCurTime < shakeTime)
            {
                // The phase runs from 0 to shakeSpeed radians over the shake, and the amplitude
                // fades linearly from 1 to 0. Halfway through at speed 50, sin(25) is about
                // -0.132; the fade halves it to -0.066, giving an x offset of about -0.33 with the
                // default shake of 5.
                float shakeValue = Mathf.Sin(shakeCurTime / shakeTime * shakeSpeed);
                shakeValue *= Mathf.Lerp(1.0f, 0.0f, shakeCurTime / shakeTime);

                transform.position = new Vector3(originalPos.x + shakeValue * xPositionShake, originalPos.y, transform.position.z);
                transform.localScale = new Vector3(originalScale.x + shakeValue * scaleShake, originalScale.y + shakeValue * scaleShake, transform.localScale.z);

                shakeCurTime += Time.deltaTime;
            }
            else if (isLoop)
            {
                // A loop restarts the wave from zero without restoring the transform in between.
                shakeCurTime = 0f;
            }
            else
            {
                Stop();
            }
        }
        else
        {
            // While idle, the saved scale follows the live scale, but the saved position does not.
            // Call SaveCurrentTransformToOrigianl after moving the object so Stop does not snap it
            // back.
            originalScale = transform.localScale;
        }
    }

    public void Shake()
    {
        isPlaying = true;
    }

    public void Stop()
    {
        shakeCurTime = 0f;

        // Stop restores x and y and keeps the current z.
        transform.position = new Vector3(originalPos.x, originalPos.y, transform.position.z);
        transform.localScale = new Vector3(originalScale.x, originalScale.y, transform.localScale.z);
        isPlaying = false;
    }
}
