/*
 * Draws a scaled-down minimap of the battle with one icon per character, kept in one dictionary
 * per team and keyed by the character GameObject's instance ID. Initialize or AddCharacter create
 * the icons, Update copies each character's position onto its icon every frame, and
 * RemoveCharacter or RemoveAllCharacters destroy them. ShowArrow and HideArrow drive a single
 * pointer that is placed on a user-team character's icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleMinimap : MonoBehaviour
{
    /// <summary>
    /// Minimap extent in the list object's local units; Start divides these by the camera's map
    /// bounds to get the scale ratios.
    /// </summary>
    const float minimapSizeX = 200f;
    const float minimapSizeY = 150f;

    /// <summary>
    /// Each icon is stored under character.gameObject.GetInstanceID(), and Update looks up these
    /// same keys in the team's characters dictionary.
    /// </summary>
    Dictionary<int, GameObject> comTeamList = new Dictionary<int, GameObject>();
    Dictionary<int, GameObject> userTeamList = new Dictionary<int, GameObject>();
    GameObject listObject;
    GameObject arrowObject;

    float scaleRatioX;    
    float scaleRatioY;

    /// <summary>
    /// Both children must exist under this object, because .gameObject is read directly off the
    /// lookup result.
    /// </summary>
    void Awake()
    {
        listObject = transform.FindChild( "list" ).gameObject;
        arrowObject = transform.FindChild( "arrow" ).gameObject;      
    }


    void Start()
    {
        // Converts map units to minimap units. For example, bounds from -1000 to 1000 give 200 /
        // 2000 = 0.1, so a character at x = 500 is drawn at x = 50. Positions are scaled without
        // subtracting the minimum, so the map's zero point lands on the list object's origin.
        scaleRatioX = minimapSizeX / ( BattleController.instance.battleCamera.mapBoundMaxX - BattleController.instance.battleCamera.mapBoundMinX );
        scaleRatioY = minimapSizeY / ( BattleController.instance.battleCamera.mapBoundMaxY - BattleController.instance.battleCamera.mapBoundMinY );
    }


    public void Initialize(Team userTeam, Team comTeam)
    {        
        // Clears icons left from an earlier call before adding both teams, so calling this again
        // does not leave stale icons behind.
        RemoveAllCharacters();

        foreach (KeyValuePair<long, Character> pair in comTeam.characters)
        {
            AddCharacter(pair.Value, TeamSide.ComTeam);
        }

        foreach (KeyValuePair<long, Character> pair in userTeam.characters)
        {
            AddCharacter(pair.Value, TeamSide.UserTeam);
        }
    }

    void Update()
    {        
        // An icon whose key is not found in the team's characters keeps its last position instead
        // of being removed.
        foreach (KeyValuePair<int, GameObject> pair in comTeamList)
        {
            if( BattleController.instance.comTeam.characters.ContainsKey( pair.Key ) )
            {
                // Only x and y are scaled; z is dropped when the Vector2 is built.
                Vector3 pos = BattleController.instance.comTeam.characters[pair.Key].transform.localPosition;
                pair.Value.transform.localPosition = new Vector2( pos.x * scaleRatioX, pos.y * scaleRatioY );
            }
        }

        foreach (KeyValuePair<int, GameObject> pair in userTeamList)
        {
            if( BattleController.instance.userTeam.characters.ContainsKey( pair.Key ) )
            {
                Vector3 pos = BattleController.instance.userTeam.characters[pair.Key].transform.localPosition;
                pair.Value.transform.localPosition = new Vector2( pos.x * scaleRatioX, pos.y * scaleRatioY );
            }
        }

    }

    public void AddCharacter(Character character, TeamSide side)
    {
        if (side == TeamSide.ComTeam)
        {   
            // Both branches instantiate the same prefab and differ only in sprite name and target
            // dictionary. Dictionary.Add throws if the character is already registered on that
            // side.
            GameObject characterSymbol = CommonTools.AddChild( listObject, Resources.Load( "Prefabs/Minimap/MinimapItem" ) as GameObject, true );
            characterSymbol.GetComponent<UISprite>().spriteName = "InGame_Minimap_Enemy";
            comTeamList.Add(character.gameObject.GetInstanceID(), characterSymbol);
        }
        else
        {
            GameObject characterSymbol = CommonTools.AddChild( listObject, Resources.Load( "Prefabs/Minimap/MinimapItem" ) as GameObject, true );
            characterSymbol.GetComponent<UISprite>().spriteName = "InGame_Minimap_MyTeam";
            userTeamList.Add(character.gameObject.GetInstanceID(), characterSymbol);
        }            
    }

    public void RemoveCharacter(int characterInstanceId, TeamSide side)
    {
        if (side == TeamSide.ComTeam)
        {
            if (comTeamList.ContainsKey(characterInstanceId))
            {
                // Unknown ids are ignored because of the ContainsKey check above.
                Destroy( comTeamList[characterInstanceId].gameObject );
                comTeamList.Remove(characterInstanceId);
            }
        }
        else
        {                
            if (userTeamList.ContainsKey(characterInstanceId))
            {
                Destroy( userTeamList[characterInstanceId].gameObject );
                userTeamList.Remove(characterInstanceId);
            }
        }
    }

    public void RemoveAllCharacters()
    {
        // Destroys in the loops and clears afterwards, because removing entries while enumerating
        // a Dictionary throws.
        foreach (KeyValuePair<int, GameObject> pair in comTeamList)
        {
            Destroy( pair.Value );
        }

        foreach (KeyValuePair<int, GameObject> pair in userTeamList)
        {
            Destroy( pair.Value );
        }
        comTeamList.Clear();
        userTeamList.Clear();
    }

    public void ShowArrow(Character character, Vector2 upVector)
    {
        // Only user-team characters get the arrow; for any other character the arrow's current
        // state is left unchanged.
        if( userTeamList.ContainsKey( character.gameObject.GetInstanceID()) == true && arrowObject != null )
        {
            arrowObject.SetActive( true );
            Vector2 pos = new Vector3( character.transform.localPosition.x * scaleRatioX, character.transform.localPosition.y * scaleRatioY, -1f );
            arrowObject.transform.localPosition = pos;
            // Rotates the arrow so that its local up axis points along upVector.
            arrowObject.transform.up = upVector;
        }
    }

    public void HideArrow()
    {
        if( arrowObject != null )
        {
            arrowObject.SetActive( false );
        }
    }
}
