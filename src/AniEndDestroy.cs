using UnityEngine;

public class AniEndDestroy : MonoBehaviour
{
    void Start ()
    {
        // Awake가 Prefab.이 생성시에 호출되는 문제로, 이곳에서 처리하여 해결하였음.
        animation["DamageAni"].time = Random.Range(0.0f, animation["DamageAni"].length);
    }

    
    void Update ()
    {
    
    }

    /// <summary>
    /// Destroys the object when the animation event fires.
    /// </summary>
    void AnimationComplete()
    {
        Destroy(gameObject);
    }
}
