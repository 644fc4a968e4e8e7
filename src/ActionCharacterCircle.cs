/*
 * Shows a ring and a casting marker under a Character while it is aimed, then follows the
 * character's feet while it moves. Start loads both prefabs and hides everything. Attach places
 * them at the character, UpdateTransform stretches and turns the outer ring from the aim
 * direction, and CharacterMoveStart hides the markers and lets Update track bottomPos.
 * Animation-complete callbacks move the state on or hide the object.
 */
using UnityEngine;

public class ActionCharacterCircle : MonoBehaviour
{
    #region ### Game Objects ###
    GameObject _BTMRing;            
    Transform _InnerCircle;         
    Transform _OuterCircle;         
    GameObject _Casting;            
    
    GameObject _BTMRingUltimate;    
    
    GameObject _CastingUltimate;    
    /// <summary>
    /// The pair that Attach, CharacterMoveStart and Detach show and hide; Start and Attach point
    /// them at the normal ring and casting instances.
    /// </summary>
    GameObject _curBTMRing;         
    GameObject _curCasting;         
    #endregion
    
    Character _character;           // 대상 캐릭터
    enum eState
    {
        UserControl,
        EndUserControl,
        ScaleToCharacterSize,
        CharacterMove,
        CircleDisappearing,
    }
    eState _state;

    #region ### Scale ###
    /// <summary>
    /// Holds the value last given to the MaxArrowLength setter, so Detach can undo any later
    /// SetMaxArrowLengthTemp change.
    /// </summary>
    float orgMaxArrowLength;
    float maxArrowLength;           
    
    public float MaxArrowLength
    {
        get { return maxArrowLength; }
        // The setter updates both the saved and the current length; SetMaxArrowLengthTemp changes
        // only the current one.
        set
        {
            orgMaxArrowLength = value;
            SetMaxArrowLengthTemp(value);
        }
    }

    
    public void SetMaxArrowLengthTemp(float length)
    {
        maxArrowLength = length;
    }
    #endregion
    
    void Start()
    {
        // The circle starts hidden and becomes visible again only through Attach.
        gameObject.SetActive(false);
        _state = eState.UserControl;

        MaxArrowLength = BattleController.instance.FingerMaxDist;

        _BTMRing = Instantiate(Resources.Load("Prefabs/Etc/BTMRing")) as GameObject;
        _BTMRing.SetActive(false);
        // These child paths must exist in the prefab; otherwise FindChild gives null and later
        // scale and rotation calls fail.
        _InnerCircle = _BTMRing.transform.FindChild("Offset/QuarterPlane");
        _OuterCircle = _BTMRing.transform.FindChild("Offset/HarfPlane");

        _Casting = Instantiate(Resources.Load("Prefabs/Etc/Casting")) as GameObject;
        _Casting.SetActive(false);
        _curBTMRing = _BTMRing;
        _curCasting = _Casting;
    }

    void Update()
    {
        // Only the two movement states track the character, with z pinned to 1; in other states
        // the object stays where it was last put.
        switch (_state)
        {
        case eState.ScaleToCharacterSize:
            
            if (_character != null) 
                gameObject.transform.position = new Vector3(_character.bottomPos.x, _character.bottomPos.y, 1f);
            break;
        case eState.CharacterMove:
            if (_character != null)
                gameObject.transform.position = new Vector3(_character.bottomPos.x, _character.bottomPos.y, 1f);
            break;
        }
    }

        
    
    /// <summary>
    /// AI characters get no aiming phase: after attaching, the outer ring is reset and movement
    /// starts at once, which hides the markers again.
    /// </summary>
    public void AttachToAICharacter(Character character)
    {        
        Attach(character);
                ShowMaxRange(false);
        _OuterCircle.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        CharacterMoveStart();
    }

    public void Attach(Character character)
    {        
        _character = character;
        gameObject.SetActive(true);
        ShowMaxRange(true);
        
        // The circle object goes to centerPos, while the ring and casting are placed at the
        // character's transform position pushed 0.66 along z.
        gameObject.transform.position = _character.centerPos;

        Vector3 circlePos = _character.transform.position + new Vector3(0, 0, 0.66f);

        // The previous pair is hidden before the fields are reassigned, so only one pair is ever
        // shown.
        if (_curBTMRing != null)
            _curBTMRing.SetActive(false);
        if (_curCasting != null)
            _curCasting.SetActive(false);

        _curBTMRing = _BTMRing;
        _curCasting = _Casting;

        // Children are looked up again because _curBTMRing may now point at another ring instance.
        _InnerCircle = _curBTMRing.transform.FindChild("Offset/QuarterPlane");
        _OuterCircle = _curBTMRing.transform.FindChild("Offset/HarfPlane");

        _curBTMRing.transform.position = circlePos;
        _OuterCircle.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _curBTMRing.SetActive(true);

        _curCasting.transform.position = circlePos;
        _curCasting.SetActive(true);
    }

    public void UpdateTransform(float scale, Vector3 dir)
    {        
        // Only x and z are scaled, so the ring widens flat; a scale of 2 doubles its width and
        // depth and leaves its height.
        _OuterCircle.localScale = new Vector3(scale, 1.0f, scale);
        UpdateBTMRingRotationValue(dir);
    }

    public void CharacterMoveStart()
    {
        _state = eState.ScaleToCharacterSize;
        
        if (_character != null)
        {
            gameObject.transform.position = new Vector3(_character.bottomPos.x, _character.bottomPos.y, 1f);
            // Resets any rotation left on the circle from aiming.
            gameObject.transform.up = Vector3.up;
        }
        
        ShowMaxRange(false);
        _curBTMRing.SetActive(false);
        _curCasting.SetActive(false);
    }

    public void Detach()
    {
        // Restores the saved arrow length; the circle object itself and _state are left unchanged.
        MaxArrowLength = orgMaxArrowLength;
        _curBTMRing.SetActive(false);
        _curCasting.SetActive(false);
    }

    public void ShowMaxRange(bool isShow) {}

    public void UpdateBTMRingRotationValue(Vector3 dir)
    {
        // Does nothing while the ring is hidden, such as after CharacterMoveStart.
        if (null != _curBTMRing && true == _curBTMRing.activeSelf)
        {            
            Vector3 v3Dir = dir;
            float degree = 0.0f;

            // Vector3.Angle gives only 0 to 180 degrees, so a positive y flips the result to cover
            // the full turn. Example: dir (1,1,0) becomes (1,1.414,0), normalized (0.577,0.816,0);
            // the angle to +x is about 54.7, y is positive so 305.3, plus 90 gives 395.3.
            v3Dir.y *= Mathf.Sqrt(2);
            v3Dir = v3Dir.normalized;
            degree = Vector3.Angle(new Vector3(1f, 0f, 0f), v3Dir);

            if (0f < v3Dir.y)
                degree = 360f - degree;
            degree += 90f;
            // Both children are driven by the same degree value: the inner plane with a 270 tilt
            // on x and the negated angle, the outer plane about y only.
            _InnerCircle.localRotation = Quaternion.Euler(270f, -degree, 0f);
            _OuterCircle.localRotation = Quaternion.Euler(0f, degree, 0f);
        }
    }
    
    /// <summary>
    /// Once the release animation ends, the state becomes CharacterMove so Update starts tracking
    /// the character.
    /// </summary>
    void RangeReleaseAnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
    {
        _state = eState.CharacterMove;
    }

    
    void RangeCancelAnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
    {
        gameObject.SetActive(false);
    }

    
    /// <summary>
    /// Resets the state to UserControl for the next use before hiding.
    /// </summary>
    void ActingCircleReleaseAnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
    {
        _state = eState.UserControl;
        gameObject.SetActive(false);
    }
}
