/*
 * Loads audio, push and control settings either from PlayerPrefs or from an XML file under the
 * persistent data path, and provides the XML read and write helpers that loading uses. The
 * remaining methods copy server response dictionaries into fields of the shared UserDB instance
 * (custom event, cross promotion, boss raid, monthly pass, soul stones, quests) and answer checks
 * against them. Several pairs depend on call order. SetCustomEvent must run before
 * CheckCustomEvent can decide whether the event is live, and the NoMore methods change only memory
 * until the matching Save method writes PlayerPrefs. CheckStartFeature clears pveMapFeatureInfo
 * and may set it again for the battle being entered. All date checks compare against DateTime.Now,
 * the device's local clock.
 */
using System;
using System.IO; 
using System.Text;
using System.Xml; // XmlDocument, XmlNode, XmlElement
using System.Xml.XPath; // XPathNavigator
using System.Collections.Generic;

using UnityEngine;

//====================================================================================
// 유저 디비
//====================================================================================
public partial class UserDB : MonoBehaviour 
{
	/// <summary>
	/// Picks the settings source from the SaveConfig flag. Exactly 1 means every setting is read
	/// from its own PlayerPrefs key, named after a Config enum value. Any other value, including an
	/// absent key that reads as 0, falls back to config.xml. Returns false only when the XML path
	/// finds no usable document, and only after writing defaults. Both other paths return true even
	/// when keys or nodes are missing.
	/// </summary>
	public bool LoadGameConfig()
	{
		int saveconfig = PlayerPrefsWrapper.GetInt("SaveConfig", 0);
		if (saveconfig == 1)
		{
			instance.musicVol = PlayerPrefsWrapper.GetFloat(Config.Config_musicVol.ToString(), 1.0f);
			instance.soundVol = PlayerPrefsWrapper.GetFloat(Config.Config_soundVol.ToString(), 1.0f);
			
			// Booleans are stored as ints. For music, sound and (below) training, only exactly 1
			// counts as on, and the default is 1 (on) when the key is absent.
			instance.musicEnable =  PlayerPrefsWrapper.GetInt(Config.Config_musicEnable.ToString(), 1) == 1 ? true : false;
			instance.soundEnable =  PlayerPrefsWrapper.GetInt(Config.Config_soundEnable.ToString(), 1) == 1 ? true : false;
			
			// The remaining push options count any non-zero value as on and default to 0 (off)
			// when the key is absent.
			instance.pushOption.ap = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_ap.ToString(), 0) == 0 ? false : true;
			instance.pushOption.training =  PlayerPrefsWrapper.GetInt(Config.Config_pushOption_training.ToString(), 1) == 1 ? true : false;
			instance.pushOption.taxCrystal = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_taxCrystal.ToString(), 0) == 0 ? false : true;
			instance.pushOption.taxGold = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_taxGold.ToString(), 0) == 0 ? false : true;
			instance.pushOption.taxSummonStone = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_taxSummonStone.ToString(), 0) == 0 ? false : true;
			instance.pushOption.freeApRecovery = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_freeApRecovery.ToString(), 0) == 0 ? false : true;
			instance.pushOption.pvpShield = PlayerPrefsWrapper.GetInt(Config.Config_pushOption_pvpShield.ToString(), 0) == 0 ? false : true;
			
			// The stored int is cast directly to the enum. When the key is absent the defaults are
			// 1 for character control and 0 for record control.
			instance.characterControlType = (CharacterContolType)PlayerPrefsWrapper.GetInt(Config.Config_characterControlType.ToString(), 1); 
			instance.recordControlType = (RecordContolType)PlayerPrefsWrapper.GetInt(Config.Config_recordControlType.ToString(), 0); 
		}
		else
		{
			// A null document resets the audio and push settings and returns false. The two
			// control types keep whatever values they already held.
			XmlDocument doc = instance.loadXml("config.xml");
			if (doc == null) {
				instance.musicVol = 1.0f;
				instance.soundVol = 1.0f;
				instance.musicEnable = true;
				instance.soundEnable = true;
				
				instance.pushOption.ap = false;
				instance.pushOption.training = true;
				instance.pushOption.taxCrystal = false;
				instance.pushOption.taxGold = false;
				instance.pushOption.taxSummonStone = false;
				instance.pushOption.freeApRecovery = false;
				instance.pushOption.pvpShield = false;
				return false;
			}
			// Only the first /root element is read. Each of its direct children is matched by
			// element name, unknown names are ignored, and a setting with no node keeps its
			// current value.
			XmlNodeList childNodes = doc.SelectNodes("/root");
			if (childNodes != null)
			{
				XmlNode rootnode = childNodes.Item(0);
				
				foreach (XmlNode node in rootnode) 
				{
					// Values are parsed with float.Parse (current culture), Convert.ToBoolean
					// (accepts "true"/"false" in any case and throws on other text) and
					// Convert.ToInt32. A malformed value therefore throws out of this method
					// instead of falling back to a default.
					if (node.Name == "sound")
					{
						// Unlike the music volume, the sound volume is also pushed straight to the
						// SoundManager audio source as soon as it is read.
						instance.soundVol = float.Parse(node.InnerText);
						SoundManager.Inst.audio.volume = instance.soundVol;
					}
					else if (node.Name == "music") instance.musicVol = float.Parse(node.InnerText);
					else if (node.Name == "musicenable")  instance.musicEnable = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "soundenable") instance.soundEnable = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushTraining")  instance.pushOption.training = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "freeApRecovery")  instance.pushOption.freeApRecovery = Convert.ToBoolean(node.InnerText);
					//---------------------------------------------------------------------------------------------------------------
					else if (node.Name == "pushAp") instance.pushOption.ap = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushTaxCrystal") instance.pushOption.taxCrystal = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushTaxGold") instance.pushOption.taxGold = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushTaxSummonStone") instance.pushOption.taxSummonStone = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushFreeApRecovery") instance.pushOption.freeApRecovery = Convert.ToBoolean(node.InnerText);
					else if (node.Name == "pushPvpShield") instance.pushOption.pvpShield = Convert.ToBoolean(node.InnerText);
					//---------------------------------------------------------------------------------------------------------------
					else if (node.Name == "controltype")
					{
						// The integer from the file is cast to the enum exactly as written.
						instance.characterControlType = (CharacterContolType)Convert.ToInt32(node.InnerText);
					} 
					else if (node.Name == "record")
					{
						instance.recordControlType = (RecordContolType)Convert.ToInt32(node.InnerText);
					} 
				}	
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns null when the file cannot be opened, or when it fails to parse (after the error is
	/// logged), so a corrupt file gets the defaults as a missing one does.
	/// </summary>
	public XmlDocument loadXml( string configfile )
	{
        // Files sit directly under Application.persistentDataPath, joined with a forward slash.
        // writeXml builds the path the same way, so a name saved there can be loaded here.
        string filepath = Application.persistentDataPath + "/" + configfile; 

        FileStream fs;
        
        try
        {
            // FileMode.Open fails when the file does not exist. Any exception while opening
            // (missing, locked, no permission) yields null.
            fs = File.Open(filepath, FileMode.Open);
        }
        catch
        {
            return null;
        }

        // The whole file is read into a byte array and parsed from a MemoryStream, so the
        // XmlReader works on memory rather than on the file. The cast to int limits files to
        // int.MaxValue bytes.
        BinaryReader br = new BinaryReader(fs);
        int length = (int)br.BaseStream.Length;
        byte[] bAry = new byte[length];
        bAry = br.ReadBytes(length);
        MemoryStream ms = new MemoryStream(bAry);
        XmlReader xr = XmlReader.Create(ms);
        XmlDocument xmlDoc = new XmlDocument();

        try
        {
            xmlDoc.Load(xr);
        }
        catch (Exception e)
        {
            CommonTools.Log("Error loading " + filepath + ":\n" + e);
            return null;
        }
        finally
        {
            // This runs whether or not parsing succeeded, so the file stream is closed on both
            // paths.
            fs.Close();            
            fs.Dispose();
            
            CommonTools.Log(filepath + " loaded");
        }

        return xmlDoc;
    }

	/// <summary>
	/// Writes the document as UTF-8 to the same location loadXml reads, overwriting any existing
	/// file because append is false. A null document is ignored. Write errors are logged rather
	/// than thrown, so callers get no signal of failure.
	/// </summary>
	public void writeXml( string configfile , XmlDocument xmlDoc)
	{
        if (xmlDoc == null)
        {
            return;
        }

        string filepath = Application.persistentDataPath + "/" + configfile; 
       
        try
        {
            // The using block closes the writer even if Save throws.
            using (TextWriter tw = new StreamWriter(filepath, false, System.Text.Encoding.UTF8))
            {
                xmlDoc.Save(tw);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("[Handled]" + e.ToString());
        }
    }


    /// <summary>
    /// Records today's local date, formatted year-month-day, against the notice serial, keyed by
    /// the serial's string form. A repeat call for the same serial only overwrites the date.
    /// Nothing is persisted until SaveEventNotice runs.
    /// </summary>
    public void NoMoreEvent(long srl)
    {
        string now = DateTime.Now.ToString("yyyy-MM-dd");
        if (notshownoticelist.ContainsKey(srl.ToString()))
        {
            notshownoticelist[srl.ToString()] = now;
        }
        else
        {
            notshownoticelist.Add(srl.ToString(), now);
        }
        
    }

    public void SaveEventNotice()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        // The whole in-memory dictionary is stored under the "eventnotice" key, and
        // PlayerPrefsWrapper.SetObject handles its serialization. Save is then called so the value
        // is written right away.
        dic["eventnotice"] = notshownoticelist ;

        PlayerPrefsWrapper.SetObject("EVENT_NOTICE", dic);
        PlayerPrefsWrapper.Save();

    }


    /// <summary>
    /// Same pattern as NoMoreEvent, but for a separate dictionary that only
    /// SaveNoMorePackageEventPopup persists.
    /// </summary>
    public void NoMorePackageEventPopup(long srl)
    {
        string now = DateTime.Now.ToString("yyyy-MM-dd");
        if (notshowPackageEventPopuplist.ContainsKey(srl.ToString()))
        {
            notshowPackageEventPopuplist[srl.ToString()] = now;
        }
        else
        {
            notshowPackageEventPopuplist.Add(srl.ToString(), now);
        }

    }

    public void SaveNoMorePackageEventPopup()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic["packageEventPopup"] = notshowPackageEventPopuplist;

        // Unlike SaveEventNotice, this one serializes the wrapper to a JSON string with MiniJSON
        // and stores it with SetString. Whatever reads PACKAGE_EVENT_POPUP must parse JSON whose
        // packageEventPopup key maps serial strings to date strings.
        PlayerPrefsWrapper.SetString("PACKAGE_EVENT_POPUP", MiniJSON.Json.Serialize(dic));
        PlayerPrefsWrapper.Save();

    }

    /// <summary>
    /// Appends with no duplicate check.
    /// </summary>
    public void AddCouponEvent(object obj)
    {
        _couponeventlist.Add(obj);
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a caller that modifies it changes this store.
    /// </summary>
    public List<object> GetCouponEvent()
    {
        return _couponeventlist;
    }

    /// <summary>
    /// Same as the coupon list: appends without a duplicate check, and GetRecommendEvent hands out
    /// the live list.
    /// </summary>
    public void AddRecommendEvent(object obj)
    {
        _recommendeventlist.Add(obj);
    }

    public List<object> GetRecommendEvent()
    {
        return _recommendeventlist;
    }

    //커스텀 이벤트
    public void SetCustomEvent(object obj)
    {
        // A fresh CustomEvent is built only when EVENT_SRL, EVENT_TYPE, EVENT_NAME, PARAM1 and
        // PARAM2 are all present. Otherwise the previous customevent stays exactly as it was.
        // PARAM1 is kept as the image URL and PARAM2 as the image file name.
        Dictionary<string, object> data = obj as Dictionary<string, object>;

        if (data.ContainsKey("EVENT_SRL") && data.ContainsKey("EVENT_TYPE") && data.ContainsKey("EVENT_NAME") && data.ContainsKey("PARAM1") && data.ContainsKey("PARAM2"))
        {
            customevent = new CustomEvent();
            customevent.eventsrl = Convert.ToInt64(data["EVENT_SRL"]);
            customevent.eventtype = Convert.ToInt32(data["EVENT_TYPE"]);
            customevent.eventname = Convert.ToString(data["EVENT_NAME"]);
            customevent.imageUrl = Convert.ToString(data["PARAM1"]);
            customevent.imageName = Convert.ToString(data["PARAM2"]);
            // The three date values are kept as strings here. CheckCustomEvent parses them later
            // with DateTime.Parse.
            customevent.endDate = Convert.ToString(data["END_DATE"]);
            customevent.startTime = Convert.ToString(data["START_TIME"]);
            customevent.endTime = Convert.ToString(data["END_TIME"]);

            // Without PVE_END_DATE, the PvE window closes at the same moment as the event window,
            // END_TIME.
            if (data.ContainsKey("PVE_END_DATE"))
            {
                customevent.pveEndTime = Convert.ToString(data["PVE_END_DATE"]);
            }
            else
            {
                customevent.pveEndTime = customevent.endTime;
            }


            // The image name becomes a local file path only when both a name and a URL are
            // non-empty. Example: PARAM2 "Banner" becomes "banner", then "banner.png", then
            // "customevent_banner.png", and finally persistentDataPath plus "/" plus that name. A
            // name that already contains ".png" anywhere gets no second suffix.
            if (customevent.imageName.Length > 0 && customevent.imageUrl.Length > 0)
            {
                customevent.imageName = customevent.imageName.ToLower();
                if (!customevent.imageName.Contains(".png"))
                {
                    customevent.imageName = customevent.imageName + ".png";
                }

                customevent.imageName = "customevent_" + customevent.imageName;
                                
                customevent.imageName = Application.persistentDataPath + "/" + customevent.imageName;

                
            }

            // Every newly built event starts with downloaded set to false, including when the same
            // serial arrives again.
            customevent.downloaded = false;
            
           
        }
    }

    /// <summary>
    /// Re-evaluates the stored event against the local clock. Past END_DATE, the event is dropped
    /// by setting it to null. Otherwise enableEvent is true when START_TIME &lt;= now &lt;=
    /// END_TIME, and enablePVE is true when START_TIME &lt;= now &lt;= the PvE end, with both
    /// bounds inclusive. Example: start 10:00, end 12:00, PvE end 14:00, now 13:00 gives
    /// enableEvent false and enablePVE true. SetCustomEvent does not set these flags, so this must
    /// run before they are read.
    /// </summary>
    public void CheckCustomEvent()
    {
        if (customevent != null)
        {
            DateTime now = DateTime.Now;
            DateTime end = DateTime.Parse(customevent.endDate);
            DateTime sTime = DateTime.Parse(customevent.startTime);
            DateTime eTime = DateTime.Parse(customevent.endTime);
            DateTime pveEndTime = DateTime.Parse(customevent.pveEndTime);

            // Only END_DATE removes the event. The time windows just toggle flags, so an event can
            // stay stored but disabled before it starts or after END_TIME while END_DATE is still
            // ahead.
            if (DateTime.Compare(now, end) > 0)
            {
                customevent = null;
            }
            else
            {
                if (DateTime.Compare(now, sTime) >= 0 && DateTime.Compare(now, eTime) <= 0)
                {
                    customevent.enableEvent = true;
                }
                else
                {
                    customevent.enableEvent = false;
                }

                if (DateTime.Compare(now, sTime) >= 0 && DateTime.Compare(now, pveEndTime) <= 0)
                {
                    customevent.enablePVE = true;
                }
                else
                {
                    customevent.enablePVE = false;
                }
                
            }
        }
    }

    /// <summary>
    /// Packs the online push settings into bit flags: 1 = pushEnable, 2 = pvpFailDefense, 4 =
    /// pvpSuccessDefense, 8 = friendGift. Example: pushEnable and friendGift on with both PvP
    /// options off gives 1 | 8 = 9. SetOnlinePush decodes the same layout, so the two methods must
    /// change together.
    /// </summary>
    public int GetOnlinePushValue()
    {
        int pushValue = 0;
        if (pushEnable)
        {
            pushValue |= 1;
        }
        if (pushOption.pvpSuccessDefense)
        {
            pushValue |= 4;
        }
        if (pushOption.pvpFailDefense)
        {
            pushValue |= 2;
        }
        if (pushOption.friendGift)
        {
            pushValue |= 8;
        }
        
        return pushValue;
    }

    /// <summary>
    /// Inverse of GetOnlinePushValue. All four options are overwritten, so a clear bit turns its
    /// option off, and bits above 8 are ignored. Example: 6 (2 | 4) turns pushEnable and friendGift
    /// off and both PvP defense options on.
    /// </summary>
    public void SetOnlinePush(int pushState)
    {
        if ((pushState & 1) == 1)
        {
            pushEnable = true;
        }
        else
        {
            pushEnable = false;
        }

        if ((pushState & 8) == 8)
        {
            pushOption.friendGift = true;
        }
        else
        {
            pushOption.friendGift = false;
        }

        if ((pushState & 4) == 4)
        {
            pushOption.pvpSuccessDefense = true;
        }
        else
        {
            pushOption.pvpSuccessDefense = false;
        }

        if ((pushState & 2) == 2)
        {
            pushOption.pvpFailDefense = true;
        }
        else
        {
            pushOption.pvpFailDefense = false;
        }

        
    }

    // 프로모션 크로스 배너 데이터.
    public void LoadCrossPromotion(Dictionary<string, object> result)
    {
        // 이전 데이터 초기화 합니다.
        this._crossPromotionList.Clear();

        // Each CROSS_PROMOTION entry is passed, in order, to the CrossPromotion constructor.
        // GetCrossPromotion exposes only the first entry and returns null when the list is empty.
        List<object> list = result["CROSS_PROMOTION"] as List<object>;

        foreach (object obj in list)
        {
            CrossPromotion cp = new CrossPromotion(obj);
            this._crossPromotionList.Add(cp);
        }
    }

    public CrossPromotion GetCrossPromotion()
    {
        if (this._crossPromotionList.Count > 0)
            return this._crossPromotionList[0];
        else
            return null;
    }

    //--------------------------------
    //bossRaid 정보
    //--------------------------------
    public int totalRawRaidDamage
    {
        get;
        set;
    }
    public int totalRaidDamage
    {
        get;
        set;
    }

    /// <summary>
    /// Updates only the fields whose keys are present, so a partial response leaves the other boss
    /// raid values from earlier calls in place. HP, serial and dealer values are read as 64-bit,
    /// boss id and user count as 32-bit. END_DATE goes through DateTime.Parse with the current
    /// culture.
    /// </summary>
    public void LoadBossRaidInfo(Dictionary<string, object> info)
    {
        if (info.ContainsKey("BOSS_ID"))     instance.bossRaidInfo.boss_id = Convert.ToInt32(info["BOSS_ID"]);
        if (info.ContainsKey("BOSS_MAX_HP")) instance.bossRaidInfo.boss_max_hp = Convert.ToInt64(info["BOSS_MAX_HP"]);
        if (info.ContainsKey("BOSS_HP"))     instance.bossRaidInfo.boss_hp = Convert.ToInt64(info["BOSS_HP"]);
        if (info.ContainsKey("RAID_SRL"))    instance.bossRaidInfo.raid_srl = Convert.ToInt64(info["RAID_SRL"]);
        if (info.ContainsKey("RAID_USER_COUNT")) instance.bossRaidInfo.raid_user_count = Convert.ToInt32(info["RAID_USER_COUNT"]);
        if (info.ContainsKey("BOSS_SLAYER")) instance.bossRaidInfo.boss_slayer = Convert.ToInt64(info["BOSS_SLAYER"]);
        if (info.ContainsKey("ACCUM_DMG_DEALER"))     instance.bossRaidInfo.accum_dmg_dealer = Convert.ToInt64(info["ACCUM_DMG_DEALER"]);
        if (info.ContainsKey("BEST_DAMAGE_DEALER"))   instance.bossRaidInfo.best_dmg_dealer = Convert.ToInt64(info["BEST_DAMAGE_DEALER"]);
        if (info.ContainsKey("END_DATE"))    instance.bossRaidInfo.end_date = DateTime.Parse(Convert.ToString(info["END_DATE"]));
    }

    // 보스레이드 스케줄 
    public void LoadBossRaidSchedule(Dictionary<string, object> info)
    {
        // Rebuilds the schedule from scratch. TYPE is stored first, then up to five time windows
        // are read in slot order.
        instance.bossRaidSchedule.Clear();

        bossRaidScheduleType = Convert.ToInt32(info["TYPE"]);

        for (int i = 0; i < 5; i++)
        {
            // Slot keys are 1-based: i = 0 reads TIME1_START and TIME1_END, up to i = 4 for TIME5.
            // Each key is read through the indexer, so the dictionary must contain all ten keys.
            string starttime = string.Format("TIME{0}_START", i + 1);
            string endtime = string.Format("TIME{0}_END", i + 1);

            // A slot is added only when both its start and end are non-null. The list can
            // therefore hold fewer than five windows, and their order follows the slot numbers.
            if (info[starttime] != null && info[endtime] != null)
            {
                BossRaidSchedule schedule = new BossRaidSchedule();


                schedule.starttime = Convert.ToDateTime(info[starttime]);
                schedule.endtime = Convert.ToDateTime(info[endtime]);
                instance.bossRaidSchedule.Add(schedule);
            }
        }
    }

    /// <summary>
    /// Same present-keys-only update as LoadBossRaidInfo, applied to this user's raid record. The
    /// damage values here are 32-bit, unlike the boss HP fields.
    /// </summary>
    public void LoadBossRaidUserInfo(Dictionary<string, object> info)
    {
        if (info.ContainsKey("RAID_SRL"))      instance.bossRaidUserInfo.raid_srl = Convert.ToInt64(info["RAID_SRL"]);
        if (info.ContainsKey("RAID_AP")) instance.bossRaidUserInfo.raid_ap = Convert.ToInt32(info["RAID_AP"]);
        if (info.ContainsKey("BEST_DAMAGE")) instance.bossRaidUserInfo.best_damage = Convert.ToInt32(info["BEST_DAMAGE"]);
        if (info.ContainsKey("ACCUM_DAMAGE")) instance.bossRaidUserInfo.accum_damage = Convert.ToInt32(info["ACCUM_DAMAGE"]);
        if (info.ContainsKey("RANK")) instance.bossRaidUserInfo.rank = Convert.ToInt32(info["RANK"]);
    }


    // 유닛 슬롯 검사
    public bool IsReleaseUnitSlot(int unitIndex)
    {
        // Index 1 opens once GetPvECompletionInfo returns a record for the id in balance setting
        // unitslot_open_1. Every index from 2 upward shares the unitslot_open_2 requirement. Index
        // 0 and negative indexes always return true.
        if (unitIndex == 1)
        {
            if (GetPvECompletionInfo(GameDB.instance.GetBalanceSettingValue("unitslot_open_1")) != null)
            {
                return true;
            }

            return false;
        }
        else if (unitIndex >= 2)
        {
            if (GetPvECompletionInfo(GameDB.instance.GetBalanceSettingValue("unitslot_open_2")) != null)
            {
                return true;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Tests one map entry condition against the whole party. Every slot character must satisfy it,
    /// taken from the guild dungeon slots in GuildDungeon mode and from the normal slots otherwise.
    /// So must the leader of any rented friend, recommended adventurer or rented mercenary stored
    /// in MemPlayerPrefs. Each result is ANDed into returnvalue, so one failure makes the whole
    /// check fail, and an empty party with no helpers passes.
    /// </summary>
    private bool CheckFeatureCondition(int condition, int valuemin, int valuemax, BattleSetupInfo.GameMode gamemode)
    {
        bool returnvalue = true;

        List<UserDB.UserOwnedCharacter> characterList = null;
        if (gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            characterList = UserDB.instance.GetGuildDungeonSlotCharacters();
        }
        else
        {
            characterList = UserDB.instance.GetSlotCharacters();
        }

        // The as-casts turn a missing or differently typed entry into null, and a null helper is
        // simply left out of the check.
        UserDB.UserFriendInfo friendInfo = MemPlayerPrefs.instance.GetObject("RentalFriendInfo") as UserDB.UserFriendInfo;
        UserDB.RecommendFrindInfo advenFriendInfo = MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo;
        Guild.MercenaryInfo mercenaryInfo = MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") as Guild.MercenaryInfo;

        switch ((MapFeatureCondition)condition)
        {
            case MapFeatureCondition.CONDITION_GRADE:
                {
                    foreach (UserDB.UserOwnedCharacter ch in characterList)
                    {
                        // Grade, strength and race all use an inclusive range. Example: with min 3
                        // and max 5, grades 3, 4 and 5 keep the result true, and a single grade 6
                        // makes it false. &= does not short-circuit, so every member is still
                        // evaluated.
                        returnvalue &= (ch.grade >= valuemin && ch.grade <= valuemax);
                    }

                    if (friendInfo != null)
                    {
                        returnvalue &= (friendInfo.leaderCharacter.grade >= valuemin && friendInfo.leaderCharacter.grade <= valuemax);
                    }
                    if (advenFriendInfo != null)
                    {
                        returnvalue &= (advenFriendInfo.leaderCharacter.grade >= valuemin && advenFriendInfo.leaderCharacter.grade <= valuemax);
                    }
                    if (mercenaryInfo != null)
                    {
                        returnvalue &= (mercenaryInfo.leaderCharacter.grade >= valuemin && mercenaryInfo.leaderCharacter.grade <= valuemax);
                    }

                }

                break;
            case MapFeatureCondition.CONDITION_STRENTH:
                {
                    foreach (UserDB.UserOwnedCharacter ch in characterList)
                    {
                        returnvalue &= (ch.strengthGrade >= valuemin && ch.strengthGrade <= valuemax);
                    }
                    if (friendInfo != null)
                    {
                        returnvalue &= (friendInfo.leaderCharacter.strengthGrade >= valuemin && friendInfo.leaderCharacter.strengthGrade <= valuemax);
                    }
                    if (advenFriendInfo != null)
                    {
                        returnvalue &= (advenFriendInfo.leaderCharacter.strengthGrade >= valuemin && advenFriendInfo.leaderCharacter.strengthGrade <= valuemax);
                    }
                    if (mercenaryInfo != null)
                    {
                        returnvalue &= (mercenaryInfo.leaderCharacter.strengthGrade >= valuemin && mercenaryInfo.leaderCharacter.strengthGrade <= valuemax);
                    }
                }
                break;
            case MapFeatureCondition.CONDITION_CLASS:
                {
                    foreach (UserDB.UserOwnedCharacter ch in characterList)
                    {
                        // Class ignores valuemax and requires the enum's int value to equal
                        // valuemin exactly.
                        returnvalue &= ((int)ch.characterInfo.classType == valuemin);
                    }
                    if (friendInfo != null)
                    {
                        returnvalue &= ((int)friendInfo.leaderCharacter.characterInfo.classType == valuemin);
                    }
                    if (advenFriendInfo != null)
                    {
                        returnvalue &= ((int)advenFriendInfo.leaderCharacter.characterInfo.classType == valuemin);
                    }
                    if (mercenaryInfo != null)
                    {
                        returnvalue &= ((int)mercenaryInfo.leaderCharacter.characterInfo.classType == valuemin);
                    }
                }
                break;
            case MapFeatureCondition.CONDITION_RACE:
                {
                    foreach (UserDB.UserOwnedCharacter ch in characterList)
                    {
                        returnvalue &= ((int)ch.characterInfo.race >= valuemin && (int)ch.characterInfo.race <= valuemax);
                    }
                    if (friendInfo != null)
                    {
                        returnvalue &= ((int)friendInfo.leaderCharacter.characterInfo.race >= valuemin && (int)friendInfo.leaderCharacter.characterInfo.race <= valuemax);
                    }
                    if (advenFriendInfo != null)
                    {
                        returnvalue &= ((int)advenFriendInfo.leaderCharacter.characterInfo.race >= valuemin && (int)advenFriendInfo.leaderCharacter.characterInfo.race <= valuemax);
                    }
                    if (mercenaryInfo != null)
                    {
                        returnvalue &= ((int)mercenaryInfo.leaderCharacter.characterInfo.race >= valuemin && (int)mercenaryInfo.leaderCharacter.characterInfo.race <= valuemax);
                    }
                }

                break;
            case MapFeatureCondition.CONDITION_GENDER:
                break;

            default:
                break;

        }

        return returnvalue;
    }

    /// <summary>
    /// Finds the map feature for the content being entered, choosing the data table by game mode:
    /// PvE base, dungeon stage by base and stage, raid battle setup, event dungeon by the serial
    /// stored under eventDungeonSRL, or guild dungeon. Returns false when that table has no entry.
    /// An enter-limit feature passes only if its active conditions pass, a buff feature passes and
    /// is kept for the battle, and no-limit always passes.
    /// </summary>
    public bool CheckStartFeature(int baseid, int stage, BattleSetupInfo.GameMode gamemode)
    {
        bool returnvalue = true;


        // Cleared first so that a buff from a previously checked map never carries over. It is set
        // again only for MAP_BUFF below.
        pveMapFeatureInfo = null;

        GameDB.MapFeatureInfo feature = null;
        if (gamemode == BattleSetupInfo.GameMode.PvE)
        {
            GameDB.GamePvEBase PveBaseInfo = GameDB.instance.GetPvEBaseInfo(baseid);
            if (PveBaseInfo == null)
            {
                return false;
            }
            feature = GameDB.instance.GetMapFeatureInfo(PveBaseInfo.map_feature_id);
        }
        else if (gamemode == BattleSetupInfo.GameMode.Dungeon)
        {
            GameDB.DungeonStageInfo dungeonInfo = GameDB.instance.GetDungeonStageInfo(baseid, stage);
            if (dungeonInfo == null)
                return false;

            feature = GameDB.instance.GetMapFeatureInfo(dungeonInfo.map_feature_id);
        }
        else if (gamemode == BattleSetupInfo.GameMode.RaidBossBattle)
        {
            GameDB.BattleSetupInfo bsinfo = GameDB.instance.GetBattleSetupInfo(baseid);
            if (bsinfo == null)
                return false;

            feature = GameDB.instance.GetMapFeatureInfo(bsinfo.map_feature_id);
        }
        else if(gamemode == BattleSetupInfo.GameMode.EventDungeon)
        {
            // Event dungeons ignore baseid and stage and use the serial stored earlier in
            // MemPlayerPrefs. GetEventDungeon returns null when no dungeon matches, which rejects
            // entry.
            long eventsrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
            UserDB.EventDungeonInfo edinfo = UserDB.instance.GetEventDungeon(eventsrl);
            if (edinfo == null)
                return false;
            
            feature = GameDB.instance.GetMapFeatureInfo(edinfo.map_feature);
        }
        else if (gamemode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            GameDB.GuildDungeonInfo info = GameDB.instance.GetGuildDungeonInfo(baseid);
            if (info == null)
                return false;

            feature = GameDB.instance.GetMapFeatureInfo(info.map_feature_id);
        }


        switch ((MapFeature)feature.mapfeature_type)
        {

            case MapFeature.MAP_NO_LIMIT:
                break;
            case MapFeature.MAP_ENTER_LIMIT:

                // A condition type of -1 or lower leaves that slot unchecked. With both slots
                // unchecked, an enter-limit map passes.
                if (feature.condition_type1 > -1)
                {
                    returnvalue &= CheckFeatureCondition(feature.condition_type1, feature.condition_value_min1, feature.condition_value_max1, gamemode);
                }
                if (feature.condition_type2 > -1)
                {
                    returnvalue &= CheckFeatureCondition(feature.condition_type2, feature.condition_value_min2, feature.condition_value_max2, gamemode);
                }
                break;
            case MapFeature.MAP_BUFF:
                pveMapFeatureInfo = feature;
                break;

        }


        return returnvalue;
    }

    //월정액 보상
    public void LoadMonthlyFixedAmountInfo(Dictionary<string, object> info)
    {
        // A null dictionary leaves the current monthly info untouched. Otherwise the count and
        // date keys are read directly through the indexer.
        if (info == null)
        {
            return;
        }

        monthlyFixedAmountInfo.monthAccumulateCount = Convert.ToInt32(info["MONTH_ACCUMULATE_COUNT"]);
        monthlyFixedAmountInfo.specialAccumulateCount = Convert.ToInt32(info["SPECIAL_ACCUMULATE_COUNT"]);
        monthlyFixedAmountInfo.startDate = DateTime.Parse(Convert.ToString(info["START_DATE"]));
        monthlyFixedAmountInfo.endDate = DateTime.Parse(Convert.ToString(info["END_DATE"]));
        // Convert.ToString turns a null value into an empty string. An empty last-claim date is
        // replaced by a fixed past date, so the same-day check in
        // CanGetMonthlyFixedAmountRewardToday sees no claim today.
        string temp = Convert.ToString(info["LAST_GET_DAILY_REWARD_DATE"]);

        if (string.IsNullOrEmpty(temp))
        {
            monthlyFixedAmountInfo.lastGetDailyRewardDate = DateTime.Parse("2000-01-01");
        }
        else
        {
            monthlyFixedAmountInfo.lastGetDailyRewardDate = DateTime.Parse(temp);
        }

        temp = Convert.ToString(info["LAST_GET_SPECIAL_REWARD_DATE"]);

        if (string.IsNullOrEmpty(temp))
        {
            monthlyFixedAmountInfo.lastGetSpecialRewardDate = DateTime.Parse("2000-01-01");
        }
        else
        {
            monthlyFixedAmountInfo.lastGetSpecialRewardDate = DateTime.Parse(temp);
        }
      
    }

    
    /// <summary>
    /// Valid when startDate &lt;= now &lt;= endDate, with both ends inclusive and local time used.
    /// A null info object counts as invalid.
    /// </summary>
    public bool IsValidMonthlyFixedAmount()
    {
        if (monthlyFixedAmountInfo == null)
        {
            return false;
        }

        DateTime now = DateTime.Now;

        if (monthlyFixedAmountInfo.startDate <= now && monthlyFixedAmountInfo.endDate >= now)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only while the pass is valid and the last daily claim fell on a different calendar day.
    /// Year, month and day are compared and the time of day is ignored. Example: a claim at 23:50
    /// yesterday allows one at 00:10 today, but a claim at 00:10 today blocks one at 23:50 today.
    /// </summary>
    public bool CanGetMonthlyFixedAmountRewardToday()
    {
        if (IsValidMonthlyFixedAmount() == true)
        {
            if (monthlyFixedAmountInfo.lastGetDailyRewardDate.Year == DateTime.Now.Year
                && monthlyFixedAmountInfo.lastGetDailyRewardDate.Month == DateTime.Now.Month
                && monthlyFixedAmountInfo.lastGetDailyRewardDate.Day == DateTime.Now.Day)
            {
                return false;
            }
            else
            {
                return true;


            }
        }
        return false;
        
    }

    /// <summary>
    /// Maps class grade to a strength cap in steps of 10, from 0→10 up to 5→60. Any other value,
    /// including negatives and grades above 5, returns 70.
    /// </summary>
    public int MaxStrength(int classGrade)
    {
        if (classGrade == 0)
        {
            return 10;
        }

        if (classGrade == 1)
        {
            return 20;
        }
        if (classGrade == 2)
        {
            return 30;
        }
        if (classGrade == 3)
        {
            return 40;
        }
        if (classGrade == 4)
        {
            return 50;
        }
        if (classGrade == 5)
        {
            return 60;
        }
        return 70;
    }


    /// <summary>
    /// Rebuilds the character-id to stone-count map from dictionaries with CHARACTER_ID and NUM
    /// keys. Dictionary.Add throws if the same character id appears twice in the list.
    /// </summary>
    public void LoadSoulStoneInfo(List<object> infos)
    {
        soulstoneinfo.Clear();

        foreach (var data in infos)
        {
            Dictionary<string, object> soulstone = data as Dictionary<string, object>;
            int charid = Convert.ToInt32(soulstone["CHARACTER_ID"]);
            int num = Convert.ToInt32(soulstone["NUM"]);

            soulstoneinfo.Add(charid, num);
        }
    }
    /// <summary>
    /// Stores the new stone count for a character. When the count rises, or the character has no
    /// entry yet, the count is also written to MemPlayerPrefs under "Getsoulstone_" plus the
    /// character's class number. Example: class 2 going from 3 to 5 sets Getsoulstone_2 to 5. That
    /// key therefore holds the most recent increased count among characters of that class, and an
    /// equal or lower count updates only the map.
    /// </summary>
    public void UpdateSoulStoneInfo(int characterid, int stonenum)
    {
        GameDB.CharacterInfo characterinfo = GameDB.instance.GetCharacterInfo(characterid);
        string getstonekey = "Getsoulstone_" + ((int)characterinfo.classType).ToString();
        int oldnum;
        if (soulstoneinfo.ContainsKey(characterid))
        {
            oldnum = soulstoneinfo[characterid];
            soulstoneinfo[characterid] = stonenum;
            if (oldnum < stonenum)
            {
                MemPlayerPrefs.instance.SetInt(getstonekey, stonenum);
            }
        }
        else
        {
            soulstoneinfo.Add(characterid, stonenum);
            MemPlayerPrefs.instance.SetInt(getstonekey, stonenum);
        }
    }

    /// <summary>
    /// Returns null for a quest with no stored record. The helpers below turn that null into false
    /// or 0.
    /// </summary>
    public UserQuestInfo GetUserQuestInfo(int questID)
    {
        if (_userQuestInfo.ContainsKey(questID))
        {
            return _userQuestInfo[questID];
        }

        return null;
    }

    // 특정 퀘스트 보상을 받을 수 있는지 확인
    public bool CanGetUserQuestReward(int questID)
    {
        UserQuestInfo info = GetUserQuestInfo(questID);

        if (info != null)
        {
            return info.CanGetReward();
        }

        return false;
    }

    // 특정 퀘스트 보상을 이미 받았는지 확인
    public bool HaveGivenUserQuestReward(int questID)
    {
        UserQuestInfo info = GetUserQuestInfo(questID);

        if (info != null)
        {
            return info.isGetReward;
        }

        return false;
    }



    // 특정 퀘스트 완료 카운팅 수치 리턴   
    public int GetUserQuestCompleteCount(int questID)
    {
        UserQuestInfo info = GetUserQuestInfo(questID);

        if (info != null)
        {
            return info.count;
        }

        return 0;
    }

    /// <summary>
    /// Overwrites the count of an existing record and leaves its reward flag and updateDate alone.
    /// A new record starts with the given count, param 0 and updateDate set to now.
    /// </summary>
    public void SetUserQuestCompleteCount(int questID, int count)
    {
        if (_userQuestInfo.ContainsKey(questID))
        {
            _userQuestInfo[questID].count = count;
        }
        else
        {
            // 신규 퀘스트 추가
            UserQuestInfo info = new UserQuestInfo();

            info.id = questID;
            info.count = count;
            info.param = 0;
            info.updateDate = DateTime.Now;

            _userQuestInfo.Add(questID ,info);
        }
    }
    
    /// <summary>
    /// 임무보상 받기
    /// </summary>
    /// <param name="questID"></param>
    public void SetUserQuestGetReward(int questID)
    {
        // Marks an existing record as claimed. For a quest with no record, a new one is created
        // that is already complete (count equals that daily quest's condition_count) and already
        // claimed. GetDailyQuestCompletCount then counts it toward the all-claimed total rather
        // than as claimable.
        if (_userQuestInfo.ContainsKey(questID))
        {
            _userQuestInfo[questID].isGetReward = true;
        }
        else
        {
            // 신규 퀘스트 추가
            GameDB.DailyQuestInfo info = GameDB.instance.GetDailyQuestInfo(questID);

            UserQuestInfo newInfo = new UserQuestInfo();

            newInfo.id = questID;
            newInfo.count = info.condition_count;
            newInfo.param = 0;
            newInfo.isGetReward = true;
            newInfo.updateDate = DateTime.Now;

            _userQuestInfo.Add(questID ,newInfo);
        }
    }

    /// <summary>
    /// Counts rewards ready to claim. Each daily quest id 0 to 14 that exists in GameDB, has
    /// reached its condition_count and is not yet claimed adds one. Quest 15 adds one more while it
    /// is unclaimed and all fifteen ids 0 to 14 are both complete and claimed. Example: fourteen
    /// claimed and one complete but unclaimed gives 1; claiming that one gives 0 from the first
    /// loop plus 1 for quest 15.
    /// </summary>
    public int GetDailyQuestCompletCount()
    {
        int count = 0;

        // 일일임무 달성  

        for (int i = 0; i < 15; i++)
        {
            GameDB.DailyQuestInfo questDB = GameDB.instance.GetDailyQuestInfo(i);
            if (questDB != null)
            {
                if (UserDB.instance.GetUserQuestCompleteCount(i) >= questDB.condition_count && UserDB.instance.HaveGivenUserQuestReward(i) == false)
                {
                    count++;
                }
            }
        }
        if (UserDB.instance.HaveGivenUserQuestReward(15) == false)
        {
            int alldailycount = 0;
            for (int i = 0; i < 15; i++)
            {
                GameDB.DailyQuestInfo questDB = GameDB.instance.GetDailyQuestInfo(i);
                if (questDB != null)
                {
                    if (UserDB.instance.GetUserQuestCompleteCount(i) >= questDB.condition_count && UserDB.instance.HaveGivenUserQuestReward(i) == true)
                    {
                        alldailycount++;
                    }
                }
            }
            if (alldailycount >= 15)
            {
                count++;
            }

        }
        return count;
    }

    // --------------------------------------------------------------------------
    // 이벤트 던전

    public EventDungeonInfo GetEventDungeon(long srl)
    {
        // Linear search of eventdungeonList by event_srl that returns the first match, or null
        // when none matches.
        for (int i = 0; i < eventdungeonList.Count; i++)
        {
            if (eventdungeonList[i].event_srl == srl)
                return eventdungeonList[i];
        }

        return null;
    }
}
