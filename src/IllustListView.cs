using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the scrolling list of book items for one class.
/// </summary>
public class IllustListView : MonoBehaviour {
	
	public GameObject itemPrefab;

    public void UpdateList(CharacterClass classType){
        
        // The old items are cleared first, so a class with no data ends up showing an empty list.
        DeleteListAll();
		List<int> itemDatas = GameDB.instance.GetCharacterSameClassGrade((int)classType);

        if (itemDatas == null)
            return;
        foreach (int characterID in itemDatas)
        {
            GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterID);
            // Only characters that appear and are released get a cell.
            if (charInfo == null || (charInfo.appear == false) || (charInfo.is_release == false))
                continue;

			IllustBookItem itemView = CommonTools.AddChild(gameObject, itemPrefab, false).GetComponent<IllustBookItem>();
            itemView.SetInfo(characterID, classType);
        }
		
		Refresh();
	}

    private void DeleteListAll(){

        // Inactive children are included so hidden items are destroyed too.
        IllustBookItem[] components = GetComponentsInChildren<IllustBookItem>(true);
        foreach (IllustBookItem item in components)
            NGUITools.Destroy(item.gameObject);
		Refresh();
	}
	
	/// <summary>
	/// Re-lays out the table and scrolls back to the top after items are added or removed.
	/// </summary>
	public void Refresh() {
		GetComponent<UITable>().Reposition();

		UIDraggablePanel draggablePanel = transform.parent.GetComponent<UIDraggablePanel>();
		if (draggablePanel)
			draggablePanel.ResetPosition();
		
		UIPanel panel = transform.parent.GetComponent<UIPanel>();
		if (panel)
			panel.Refresh();
	}
}
