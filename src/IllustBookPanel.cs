/*
 * Drives the illustration-book tab. Start requests the user's book from the server, and the reply
 * is loaded into UserDB before the class slots and the list are filled for selectClass. Each slot
 * calls back SelectClassSlot, which rebuilds the list and moves the highlight to the clicked slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IllustBookPanel : MonoBehaviour {

    public UIGrid classSlotList;
    public IllustListView illustList;

    public CharacterClass selectClass = CharacterClass.Knight; // default 전사

    private IEnumerator Start()
    {
        // 일러스트북 정보 조회
        yield return StartCoroutine(NetworkManager.instance.RequestGetCharacterIllustBook(
                                           OnGetCharacterIllustBookResult));
    }
    
    void OnGetCharacterIllustBookResult(Dictionary<string, object> result, string error)
    {
        // When the request fails, the slots and the list are left unfilled.
        if (!string.IsNullOrEmpty(error))
            return;

        UserDB.instance.LoadCharacterIllustBook(result);

        UpdateClassSlotList();

        illustList.UpdateList(selectClass);
    }

	public void UpdateClassSlotList()
	{
		IllustClassSlot[] components = classSlotList.GetComponentsInChildren<IllustClassSlot>();
		
		int classNo = 0;
		// Slots get their class from child order: the first child found is class 0, the next is 1,
		// and so on. The grid order therefore has to match the CharacterClass numbering.
		foreach(IllustClassSlot slot in components)
		{ 
			slot.SetInfo((CharacterClass) classNo, this);

			// 기본 선택
			if(selectClass == slot.classType)
				slot.SelectClass(true);
			else
				slot.SelectClass(false);
			classNo++;
		}
	}

    public void SelectClassSlot(CharacterClass classType)
    {
        selectClass = classType;
        illustList.UpdateList(selectClass);

        IllustClassSlot[] components = classSlotList.GetComponentsInChildren<IllustClassSlot>();
        // Exactly one slot, the one whose classType equals selectClass, keeps its highlight.
        foreach (IllustClassSlot slot in components)
        {
            if (selectClass == slot.classType)
                slot.SelectClass(true);
            else
                slot.SelectClass(false);
        }
    }
}
