/*
 * Shows a popup with the record of one past boss raid and lets the player step between recent
 * raids. Show creates the popup, Awake stores it in the static instance, and Initialize requests
 * the record for the serial just below the user's raid_srl. Every reply, including those for the
 * next and previous buttons, goes to OnRecordResult. OnRecordResult clears all rank slots and then
 * fills the boss picture, a date title and the slots from the reply and its nested JSON record.
 * OnClose clears the static instance and destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using System;

public class BossRaidRecordUI : MonoBehaviour {
    private static BossRaidRecordUI _instance;
    /// <summary>
    /// Serial of the raid whose record was last requested; the buttons change it before the reply
    /// arrives.
    /// </summary>
    private long current_raid_srl;
    /// <summary>
    /// OnRecordResult fills these slots by index, at most five, with rank index + 1.
    /// </summary>
    public BossRaidRankItem[] bossDamageTopRankItem = new BossRaidRankItem[5];
    public BossRaidRankItem bossSlayerRankItem;
    public BossRaidRankItem topRankerRankItem;
    public UILabel titleLabel;
    public UILabel bossName;
    private int boss_id;
    public UITexture bossTexture;
    public UILabel bestDamageLabel;

    public static BossRaidRecordUI instance {
        get { return _instance; }
        set { _instance = value; }
    }

    void Awake() {
        _instance = this;
    }

    void Start() {
        bestDamageLabel.text = Localization.instance.Get("BOSSRAID_RECORD_BESTDMG_TITLE");
    }

    /// <summary>
    /// Only one popup exists at a time: an open one is closed first, and the new one is parented to
    /// the camera under UIRoot.list[0].
    /// </summary>
    public static void Show() {
        if (instance != null) {
            Close();
        }

        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform uiRootTransform = uiCamera.transform;

        GameObject popup = CommonTools.AddChild(uiRootTransform.gameObject, Resources.Load("BossRaidRecordUI") as GameObject);
        popup.GetComponent<BossRaidRecordUI>().Initialize();
    }

    /// <summary>
    /// Requires an open popup, because it calls through the static instance without a check.
    /// </summary>
    public static void Close() {
        instance.OnClose();
    }

    public void OnClose() {
        _instance = null;
        NGUITools.Destroy(gameObject);
    }

    void OnCloseButtonClick() {
        OnClose();
    }

    void OnNextButtonClick() {
        // Moves forward only up to raid_srl - 1, the serial Initialize starts on; for example,
        // with raid_srl 10 the highest serial is 9.
        if (current_raid_srl < UserDB.instance.bossRaidInfo.raid_srl - 1) {
            current_raid_srl++;
            StartCoroutine(NetworkManager.instance.RequestBossRaidRecord(current_raid_srl, OnRecordResult));
        }
    }

    void OnPreButtonClick() {
        // Moves back while the serial is above raid_srl - 7 and above 1. Example: with raid_srl
        // 10, serial 4 can move to 3, but 3 cannot move, so serials 3 to 9 are reachable.
        if (UserDB.instance.bossRaidInfo.raid_srl - 7 < current_raid_srl && current_raid_srl > 1) {
            current_raid_srl--;
            StartCoroutine(NetworkManager.instance.RequestBossRaidRecord(current_raid_srl, OnRecordResult));
        }
    }

    public void Initialize() {
        bossName.gameObject.SetActive(false);
        
        current_raid_srl = UserDB.instance.bossRaidInfo.raid_srl - 1;
        // With raid_srl at 1 or below there is no earlier raid, so no request is sent and the
        // slots keep their prefab state.
        if (current_raid_srl > 0) {
            StartCoroutine(NetworkManager.instance.RequestBossRaidRecord(current_raid_srl, OnRecordResult));
        }
    }

    /// <summary>
    /// Clearing first means slots the new record does not fill show empty instead of the previous
    /// raid's data.
    /// </summary>
    void Reset() {
        foreach (BossRaidRankItem item in bossDamageTopRankItem) {
            item.SetEmpty();
        }

        bossSlayerRankItem.SetEmpty();
        topRankerRankItem.SetEmpty();
    }

    void OnRecordResult(Dictionary<string, object> result, string error) {
        // On an error the display is left as it was, although current_raid_srl has already moved.
        if (!string.IsNullOrEmpty(error)) {
            return;
        }

        Reset();

        boss_id = Convert.ToInt32(result["BOSS_ID"]);
        bossName.gameObject.SetActive(true);

        GameDB.BigBossInfo bossInfo = GameDB.instance.GetGiantBossInfo(boss_id);
        bossTexture.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(bossInfo.illust_name) as Texture;
        bossName.text = bossInfo.name;

        string registerDate = Convert.ToString(result["CREATE_DATE"]);
        DateTime date = DateTime.Parse(registerDate);
        // The two localized strings are joined by a space, and the result is used as a format
        // string that receives the month as {0} and the day as {1}.
        string titleString = string.Format("{0} {1}", Localization.instance.Get("BOSSRAID_DATE"), Localization.instance.Get("BOSSRAID_RECORD_TITLE"));
        titleLabel.text = string.Format(titleString, date.Month, date.Day);

        string data = Convert.ToString(result["RECORD"]);
        // RECORD holds JSON text of its own; if it does not parse to a JSON object, the result is
        // null and no slot is filled.
        Dictionary<string, object> record = Json.Deserialize(data) as Dictionary<string, object>;

        // 공통 데이터 파싱
        string BEST_DAMAGE_KEY = "BEST_DAMAGE";
        string ACCUM_KEY = "ACCUM_DAMAGE";
        
        // 대전제 맞으면
        if (record != null) {
            // 최고 데미지
            if (record.ContainsKey(BEST_DAMAGE_KEY)) {
                // 배열이냐
                List<object> best_damages = record[BEST_DAMAGE_KEY] as List<object>;
                // BEST_DAMAGE may be a list of entries or a single object; a single object fills
                // only the first slot, as rank 1.
                if (best_damages != null) {
                    // 순회
                    for (int i = 0; i < 5; ++i) {
                        // 5개 이상이면 브레이크
                        if (i >= best_damages.Count) {
                            break;
                        }

                        // 객체냐
                        Dictionary<string, object> record_data = best_damages[i] as Dictionary<string, object>;

                        long gsn = Convert.ToInt64(record_data["GSN"]);
                        int exp = Convert.ToInt32(record_data["EXP"]);
                        int damage = Convert.ToInt32(record_data["DAMAGE"]);
                        string name = Convert.ToString(record_data["NAME"]);

                        bossDamageTopRankItem[i].SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), (i + 1), damage);
                    }
                } else {
                    // 객체생성
                    Dictionary<string, object> best_damage = record[BEST_DAMAGE_KEY] as Dictionary<string, object>;

                    long gsn = Convert.ToInt64(best_damage["GSN"]);
                    int exp = Convert.ToInt32(best_damage["EXP"]);
                    int damage = Convert.ToInt32(best_damage["DAMAGE"]);
                    string name = Convert.ToString(best_damage["NAME"]);

                    bossDamageTopRankItem[0].SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), 1, damage);
                }
            }

            // 슬레이어
            if (record.ContainsKey("SLYAER")) {
                
                Dictionary<string, object> slayer = record["SLYAER"] as Dictionary<string, object>;

                long gsn = Convert.ToInt64(slayer["GSN"]);
                int exp = Convert.ToInt32(slayer["EXP"]);
                int damage = Convert.ToInt32(slayer["DAMAGE"]);
                string name = Convert.ToString(slayer["NAME"]);

                // The slayer and top-ranker slots pass -1 as the rank instead of a list position.
                bossSlayerRankItem.SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), -1, damage);
            }

            // 적립
            if (record.ContainsKey(ACCUM_KEY)) {
                Dictionary<string, object> accm_damage = record[ACCUM_KEY] as Dictionary<string, object>;
                // ACCUM_DAMAGE is read as a single object when possible, otherwise as a list whose
                // first entry is shown.
                if (accm_damage != null) {
                    long gsn = Convert.ToInt64(accm_damage["GSN"]);
                    int exp = Convert.ToInt32(accm_damage["EXP"]);
                    int damage = Convert.ToInt32(accm_damage["DAMAGE"]);
                    string name = Convert.ToString(accm_damage["NAME"]);

                    topRankerRankItem.SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), -1, damage);
                } else {
                    List<object> accm_damage_list = record[ACCUM_KEY] as List<object>;
                    Dictionary<string, object> record_data = accm_damage_list[0] as Dictionary<string, object>;
                    
                    long gsn = Convert.ToInt64(record_data["GSN"]);
                    int exp = Convert.ToInt32(record_data["EXP"]);
                    int damage = Convert.ToInt32(record_data["DAMAGE"]);
                    string name = Convert.ToString(record_data["NAME"]);

                    topRankerRankItem.SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), -1, damage);
                }                
            }
        }
    }
}
