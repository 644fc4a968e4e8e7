/*
 * Spawns the world-space drop effect that later turns into a HUD drop box. Start loads the gold
 * and silver effect prefabs. Outside the PvE, AutoBattle and EventDungeon modes, Start also clears
 * the drop totals and lists in UserDB, so the counters begin at zero. makeDropBox waits 1.5 s,
 * spawns the matching effect, aims its tween away from the start point along the direction of the
 * target, waits 1 s more, activates it and hands off to DropBoxItem.DropBoxSetting.
 */
using UnityEngine;
using System.Collections;

public class DropBoxMgr : MonoBehaviour {

    private GameObject dropBoxPrefab_gold;
    private GameObject dropBoxPrefab_silver;
	
	void Start()
    {
        dropBoxPrefab_gold = Resources.Load("Prefabs/PvE/FX_ItemDrop_gold") as GameObject;
        dropBoxPrefab_silver = Resources.Load("Prefabs/PvE/FX_ItemDrop_silver") as GameObject;        

        // The reset is skipped when BattleController.instance or its setup info is null, and the
        // UserDB totals are then left as they were.
        if( BattleController.instance != null && BattleController.instance.battleSetupInfo != null
            && BattleController.instance.battleSetupInfo.gameMode != BattleSetupInfo.GameMode.PvE
            && BattleController.instance.battleSetupInfo.gameMode != BattleSetupInfo.GameMode.AutoBattle
            && BattleController.instance.battleSetupInfo.gameMode != BattleSetupInfo.GameMode.EventDungeon )
        {
            UserDB.instance.resultDropBoxGold = 0;
            UserDB.instance.resultDropBoxSilver = 0;
            if( UserDB.instance.dropBoxInfo != null )
                UserDB.instance.dropBoxInfo.Clear();
            if( UserDB.instance.setCharacterDropBoxInfo != null )
                UserDB.instance.setCharacterDropBoxInfo.Clear();
        }
    }

    public void makeDropBox( Character target, DropBoxItem.DropBoxInfo info, Vector3 pos )
    {
        StartCoroutine( make( target, info, pos ));
    } 

    IEnumerator make( Character target, DropBoxItem.DropBoxInfo info, Vector3 pos )
    {
        yield return new WaitForSeconds( 1.5f );
        // Loads the prefabs again if Start has not run yet or a load failed.
        if( dropBoxPrefab_gold == null || dropBoxPrefab_silver == null )
        {
            dropBoxPrefab_gold = Resources.Load("Prefabs/PvE/FX_ItemDrop_gold") as GameObject;
            dropBoxPrefab_silver = Resources.Load("Prefabs/PvE/FX_ItemDrop_silver") as GameObject;
        }
        

        GameObject dropBox = null;
        // Non-gold types fall through to silver. So does gold when the gold prefab is missing. If
        // both prefabs are missing, nothing is spawned.
        if( info.boxType == (int)DropBoxItem.DropBoxInfo.eBoxType.Gold  && dropBoxPrefab_gold != null )
        {           
            dropBox = NGUITools.AddChild( gameObject, dropBoxPrefab_gold );            
        }
        else if( dropBoxPrefab_silver != null )
        {            
            dropBox = NGUITools.AddChild( gameObject, dropBoxPrefab_silver );         
        }

        if( dropBox != null )
        {
            // The start point is 150 units above pos, at z 40. The offset scales the unit
            // direction's x by a random 600–1000 and its y by a random 50–100. For example,
            // direction (0.6, -0.8) with randX 800 and randY 50 gives an offset of (480, -40).
            Vector3 startPos = new Vector3( pos.x , pos.y + 150, 40);
            Vector3 dir = target.transform.position - startPos;
            float randX = Random.Range( 600f, 1000f );
            float randY = Random.Range( 50f, 100f );
            Vector3 goalPos = new Vector3( startPos.x + randX * dir.normalized.x , startPos.y + randY * dir.normalized.y, 40);

            if( dropBox.GetComponent<TweenPosition>() != null )
            {
                dropBox.GetComponent<TweenPosition>().from = startPos;
                dropBox.GetComponent<TweenPosition>().to = goalPos;
            }
			// The tween endpoints are set before the box is activated. goalPos is passed on as the
			// landing point that Make2DBox maps onto the UI.
			yield return new WaitForSeconds( 1f );
			dropBox.SetActive( true );

            dropBox.GetComponent<DropBoxItem>().DropBoxSetting( info, goalPos);
        }
    }     
}
