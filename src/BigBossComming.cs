/*
 * Shows the boss introduction over a black background and starts the battle when it ends, either
 * after 3.1 seconds or at the first click.
 */
using UnityEngine;

public class BigBossComming : MonoBehaviour
{
    public UITexture illust;

    public UISprite bossName;
    public GameObject bossDesc;

    float updateTime;
    float endTime;
    bool killed;

    void Awake()
    {
        
    }

    void Start()
    {
    	BattleController.instance.battleCamera.blackBG.SetActive(true);
    	killed = false;
    	endTime = 3.1f;
    }

    /// <summary>
    /// Only the two known sprite names choose a banner and an illustration; any other boss keeps
    /// whatever texture illust already has.
    /// </summary>
    public void Init(GameDB.BigBossInfo info)
    {
        if (info.sprite_name == "prefab_boss_reddragon")
        {
            bossName.spriteName = "boss_drago";
            illust.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset("unit_60") as Texture;
        }
        else if (info.sprite_name == "prefab_boss_stone")
        {
            bossName.spriteName = "boss_gigantes";
            illust.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset("unit_49") as Texture;
        }
        illust.MakePixelPerfect();

        UILabel label = bossDesc.GetComponent<UILabel>() as UILabel;
        label.text = info.desc;
    }

    void Update()
    {
    	// A click moves the timer to the end so the check below fires in the same frame; killed
    	// makes the game start only once.
    	if (Input.GetMouseButtonDown(0) && !killed)
    	{
    		updateTime = endTime;
    	}

        if (updateTime >= endTime && !killed && BattleController.instance.battleCamera.blackBG)
        {
        	BattleController.instance.battleCamera.blackBG.SetActive(false);
            BattleController.instance.StartGame();
			killed = true;
        }
        updateTime += Time.deltaTime;
    }
}
