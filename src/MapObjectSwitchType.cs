/*
 * Manages towers that change owner when destroyed. Init stores the tower type and starting owner
 * for non-fixed, non-neutral towers and attaches a flag sprite. DestroyTower either schedules this
 * object's removal after two seconds or, for Switch towers, hands the map object to the other
 * team. After a handover, the killer notice and the change effect run as coroutines, and the
 * effect re-attaches the flag afterwards. switchTowerTeam is the state these steps share: it picks
 * the receiving team, the flag sprite and the effect colour.
 */
using UnityEngine;
using System.Collections;

public class MapObjectSwitchType : MonoBehaviour
{
    /// <summary>
    /// DestroyTower only switches ownership when Init stored TowerType.Switch here.
    /// </summary>
    private TowerType _towerType;

    private MapObject mapObjComponent;

    private Team[] teamComponent;

    private GameObject ComTeamImgPrefab;

    private GameObject ComTeamImgObj;

    private GameObject effect;

    private TeamSide switchTowerTeam = TeamSide.ComTeam;

    public void Init(TowerType type, TeamSide team)
    {
        // Fixed or neutral towers return early, so they keep the default type and get no flag.
        if (type == TowerType.Fix || team == TeamSide.NeutralTeam)
            return;

        _towerType = type;
        switchTowerTeam = team;

        StartCoroutine("AttachTeamImage");
    }

    public void DestroyTower(GameObject mapObj, Actor _killer, Character _originalKiller)
    {
        mapObjComponent = mapObj.GetComponentInChildren<MapObject>();
        // FindObjectsOfType returns an array, empty when no Team exists, so that case passes the
        // null check and simply finds no team to switch to.
        teamComponent = FindObjectsOfType<Team>();

        if (mapObjComponent == null || teamComponent == null || _towerType != TowerType.Switch)
        {
            Destroy(gameObject, 2f);
            return;
        }

        SwitchTower(mapObj, _killer, _originalKiller);
    }

    private void SwitchTower(GameObject mapObj, Actor _killer, Character _originalKiller)
    {
        if (mapObjComponent == null || teamComponent == null)
            return;

        // The owner flips between ComTeam and UserTeam. Any other side leaves switchTowerTeam as
        // it was.
        if (this.mapObjComponent.side == TeamSide.ComTeam)
        {
            switchTowerTeam = TeamSide.UserTeam;
        }
        else if (this.mapObjComponent.side == TeamSide.UserTeam)
        {
            switchTowerTeam = TeamSide.ComTeam;
        }

        MapObjectLongAttack longAtk = mapObj.GetComponent<MapObjectLongAttack>();
        
        // The first team whose side matches takes the tower, and break stops any second handover.
        // The switch state is reset before the new side is set. If no team matches, nothing is
        // reassigned, but the notice and effect still play.
        foreach (Team team in teamComponent)
        {            
            if (this.switchTowerTeam == team.side)
            {
                mapObjComponent.resetSwitchMapObject();

                mapObjComponent.SetTeamSide(team);

                if( null != longAtk)
                {
                    longAtk.OnSwitchTower(team);
                }

                mapObjComponent.towerType = TowerType.Switch;
                team.AddMapObject(mapObjComponent);
                break;
            }
        }
        
        StartCoroutine(showTitle(_killer, _originalKiller));
        StartCoroutine("showEffect");
    }

    private IEnumerator AttachTeamImage()
    {
        if (ComTeamImgPrefab == null)
        {
            ComTeamImgPrefab = Resources.Load("Prefabs/PvE/SwitchMapObjComTeamImg") as GameObject;
        }

        // Zpos is the tower's normalised height on the map plus 0.1. For example, a tower midway
        // between mapMinSizeY and mapMaxSizeY gives 0.6, and the flag sits at z = -0.4.
        float Zpos = 0.1f + (transform.position.y - BattleController.instance.map.mapMinSizeY) / (BattleController.instance.map.mapMaxSizeY - BattleController.instance.map.mapMinSizeY);

        // The flag is created only once. Later calls only change its sprite.
        if (ComTeamImgPrefab != null && ComTeamImgObj == null)
        {
            ComTeamImgObj = CommonTools.AddChild(this.gameObject, ComTeamImgPrefab, true);

            ComTeamImgObj.name = "SwitchMapObjComTeamImg";

            // Order matters: "Cannon_Tower_Ice" is tested before "Cannon", because that name also
            // contains "Cannon".
            if (this.gameObject.name.Contains("Cannon_Tower_Ice"))
            {
                ComTeamImgObj.transform.localPosition = new Vector3(-6f, 165f, Zpos - 1f);
            }

            else if(this.gameObject.name.Contains("RangeAttackTower_Ice"))
            {
                ComTeamImgObj.transform.localPosition = new Vector3(3f, 85f, Zpos - 1f);
            }

            else if (this.gameObject.name.Contains("Cannon"))
            {
                ComTeamImgObj.transform.localPosition = new Vector3(35, 117f, Zpos - 1f);                
            }

            else
            {
                ComTeamImgObj.transform.localPosition = new Vector3(-5f, 126f, Zpos - 1f);
            }

            ComTeamImgObj.transform.localScale = new Vector3(224f, 336f, 1f);
        }

        // tower_flag01 marks ComTeam and tower_flag02 marks UserTeam. Other sides keep the current
        // sprite.
        if (switchTowerTeam == TeamSide.ComTeam)
        {
            ComTeamImgObj.GetComponent<UISprite>().spriteName = "tower_flag01";
        }
        else if (switchTowerTeam == TeamSide.UserTeam)
        {
            ComTeamImgObj.GetComponent<UISprite>().spriteName = "tower_flag02";
        }

        yield return null;
    }

    private IEnumerator showEffect()
    {
        // The change effect appears one second after the switch. Any previous effect is removed
        // first.
        yield return new WaitForSeconds(1f);

        if (effect != null)
        {
            Destroy(effect.gameObject);
        }

        GameObject effectPrefab = null;

        if (switchTowerTeam == TeamSide.ComTeam)
        {
            effectPrefab = Resources.Load("Prefabs/EffectsFx/FX_TowerChange_Enemy") as GameObject;
            if (effectPrefab != null)
            {
                effect = EffectManager.Inst.PlayFxEffect(effectPrefab, transform.localPosition, false);
            }
        }
        else if (switchTowerTeam == TeamSide.UserTeam)
        {
            effectPrefab = Resources.Load("Prefabs/EffectsFx/FX_TowerChange_Player") as GameObject;
            if (effectPrefab != null)
            {
                effect = EffectManager.Inst.PlayFxEffect(effectPrefab, transform.localPosition, false);
            }
        }

        if (effect != null)
        {
            // The effect lives four seconds. The flag is updated one second after the effect
            // starts, two seconds after the switch.
            Destroy(effect.gameObject, 4f);
        }

        yield return new WaitForSeconds(1f);

        StartCoroutine("AttachTeamImage");
    }

    private IEnumerator showTitle(Actor _killer, Character _originalKiller)
    {
        // A notice is shown only when the killer is a character.
        if (_killer != null && _killer.AsCharacter != null)
        {
            int characterId = _killer.AsCharacter.characterId;

            // When the killer is not on the tower's new side and an original killer is given, the
            // notice credits the original killer's character.
            if (switchTowerTeam != _killer.side && null != _originalKiller)
            {
                characterId = _originalKiller.characterId;
            }

            GameDB.CharacterInfo _info = GameDB.instance.GetCharacterInfo(characterId);
            
            GameObject killerNoticePrefab = Resources.Load("Prefabs/UI/Battle/SwitchMapObjectKillerNotice") as GameObject;
            if (killerNoticePrefab != null)
            {
                UIRoot uiRoot = UIRoot.list[0];
                Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();

                GameObject killerNotice = CommonTools.AddChild(uiCamera.gameObject, killerNoticePrefab, false);
                SoundManager.Inst.Play("NAME_CARD");
                int _id = killerNotice.GetInstanceID();

                //중복으로 쌓이는 경우 방지
                if (BattleController.instance.killerNoticeList.Contains(_id))
                {
                    if (killerNotice != null)
                    {
                        Destroy(killerNotice);
                    }
                    yield break;
                }
                else
                {
                    BattleController.instance.killerNoticeList.Add(_id);
                }

                // The list count stacks notices downward in steps of 73. One notice sits at y 227,
                // and three sit at 227 - 146 = 81.
                int count = BattleController.instance.killerNoticeList.Count;
                float posY = 73f;
                if (count < 2)
                {
                    posY = 0f;
                }
                killerNotice.transform.localPosition = new Vector3(15, 227f - posY * (count - 1), 0f);

                killerNotice.transform.FindChild("Contents/name").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("TOWER_KILLER_NOTICE1"), _info.name);
                killerNotice.transform.FindChild("Contents/Label").GetComponent<UILabel>().text = Localization.instance.Get("TOWER_KILLER_NOTICE2");

                killerNotice.GetComponentInChildren<UITexture>().mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(_info.illust) as Texture;
                killerNotice.GetComponentInChildren<UITexture>().color = _info.GetIllustRGB();
                yield return new WaitForSeconds(0.16f);

                killerNotice.transform.FindChild("highlight").gameObject.SetActive(true);
                yield return new WaitForSeconds(3.8f);

                // The id leaves the list after about four seconds, so later notices stack from a
                // smaller count.
                if (BattleController.instance.killerNoticeList.Contains(_id))
                {
                    BattleController.instance.killerNoticeList.Remove(_id);
                }
            }
        }

        yield return null;
    }
}
