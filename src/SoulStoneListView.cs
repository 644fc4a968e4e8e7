/*
 * Rebuilds the soul stone list for one class. It removes existing items, orders character ids in
 * three passes, creates a SoulStoneItem per id, then repositions the table and its scroll panel.
 * The order is: characters with enough stones, then other characters of the class the user holds
 * stones for, then released characters of the class with no stones held. Each one must require at
 * least one stone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoulStoneListView : MonoBehaviour
{
    public GameObject itemPrefab; 	

    public void UpdateList(CharacterClass classType)
    { 
        DeleteListAll();

        List<int> characters = new List<int>();
        List<KeyValuePair<int, int>> list = new List<KeyValuePair<int, int>>(UserDB.instance.soulstoneinfo);
        // Sorts by held stone count, highest first; for example, counts 5, 40, 12 become 40, 12,
        // 5, and both owned passes keep this order.
        list.Sort((a, b) => { return b.Value.CompareTo(a.Value); }); // 숫자가 큰거 우선 정렬    

        // 소울석이 인벤에 충분한 경우 우선순위로 올림
        foreach (var info in list)
        {                                                      
            GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(info.Key);                     
            if (character.classType == classType && info.Value >= character.soulstone_count && character.soulstone_count>0)
            {
                characters.Add(info.Key);
            }
        }

        foreach (var info in list)
        {                                                      
            GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(info.Key); 
            // The Contains check keeps characters already added in the first pass from appearing
            // twice.
            if (character.classType == classType && characters.Contains(info.Key) == false && character.soulstone_count>0) //소울스톤이 없다면 띄우면 안됨
            {
                characters.Add(info.Key);
            }
        }

        // 해금된 영웅을 추가 함   
        foreach(var charcter in GameDB.instance.GetAllCharacterInfo())
        {            
            // Draws on every game character, so released characters the user holds no stones for
            // are listed last.
            if (charcter.Value.classType == classType && characters.Contains(charcter.Value.characterID) == false && charcter.Value.soulstone_count > 0 && charcter.Value.is_release)
            {
                characters.Add(charcter.Value.characterID);
            }
        }

        for (int i = 0; i < characters.Count; ++i )
        {            
            SoulStoneItem item = CommonTools.AddChild(gameObject, itemPrefab).GetComponent<SoulStoneItem>();    
            GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(characters[i]);                        
            item.Init(info);            
        }
        
        Refresh();   
    }

    void DeleteListAll()
    {
        // Passing true includes inactive items, so hidden entries are removed too.
        SoulStoneItem[] items = gameObject.GetComponentsInChildren<SoulStoneItem>(true);
        foreach (SoulStoneItem item in items)
        {
            NGUITools.Destroy(item.gameObject);
        }
    }

    public void Refresh()
    {
        // Repositions the table first, then resets the drag panel's scroll and refreshes the
        // parent panel, so the new layout is used.
        gameObject.GetComponent<UITable>().Reposition();
        UIDraggablePanel dragPanel = transform.parent.GetComponent<UIDraggablePanel>();
        if (dragPanel)
        {
            dragPanel.ResetPosition();
        }

        UIPanel parentPanel = transform.parent.GetComponent<UIPanel>();
        if (parentPanel)
        {
            parentPanel.Refresh();
        }
    }
}
