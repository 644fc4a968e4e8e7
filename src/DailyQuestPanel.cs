/*
 * Builds the daily quest list at Start. Quests from GameDB are sorted by status and then by ID,
 * rows with status 2 are left out, and each remaining quest gets a row cloned from the template
 * under the grid. Once the rows exist, it fills the entire-quest view and orders the rows.
 * SortDailyQuestList is public because each row calls it after its reward is claimed; it orders
 * the rows by mission state, status and ID and makes the grid follow that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestPanel : MonoBehaviour
{
    public DailyQuestListItem QuestListItemTemplate;
    public UIGrid DailyQuestListView;
    public DailyEntireQuestPanel QuestEntireView;

    private List<DailyQuestListItem> dailyQuestList = new List<DailyQuestListItem>();

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        List<GameDB.DailyQuestInfo> quests = GameDB.instance.GetDailyQuestList();
        quests.Sort(compareQuestStatus);

        Int32 index = 0;
        foreach (GameDB.DailyQuestInfo dailyQuestInfo in quests)
        {
            if (dailyQuestInfo.quest_status == 2)
                continue;

            // Rows are first named by running index here; SortDailyQuestList renames them right
            // afterwards.
            GameObject questListItem = CommonTools.AddChild(DailyQuestListView.gameObject, QuestListItemTemplate.gameObject, true);
            DailyQuestListItem dailyQuestListItem = questListItem.GetComponent<DailyQuestListItem>();
            dailyQuestListItem.SetItem(dailyQuestInfo, this);
            index += 1;

            questListItem.name = index.ToString();

            dailyQuestList.Add(dailyQuestListItem);
        }

        QuestEntireView.SetQuestInfo();

        SortDailyQuestList();
    }
    public int compareQuestId(GameDB.DailyQuestInfo a, GameDB.DailyQuestInfo b)
    {
        int num = 0;
        if (a.quest_id < b.quest_id)
        {
            num = -1;
        }
        else if (a.quest_id > b.quest_id)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    public int compareQuestStatus(GameDB.DailyQuestInfo a, GameDB.DailyQuestInfo b)
    {
        int num = 0;
        if (a.quest_status < b.quest_status)
        {
            num = -1;
        }
        else if (a.quest_status > b.quest_status)
        {
            num = 1;
        }
        else if (a.quest_id < b.quest_id)
        {
            num = -1;
        }
        else if (a.quest_id > b.quest_id)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    public void SortDailyQuestList()
    {
        dailyQuestList.Sort(compareMissionState);

        RenameDailyQuestObj();

        // With sorted set, the NGUI grid orders children by name, which is why the names are
        // zero-padded: 010 sorts after 009, whereas 10 would sort before 9.
        DailyQuestListView.sorted = true;
        DailyQuestListView.Reposition();
    }

    /// <summary>
    /// Ties on state fall back to quest_status and then to quest ID, so rows with distinct IDs
    /// always get a definite order.
    /// </summary>
    private Int32 compareMissionState(DailyQuestListItem a, DailyQuestListItem b)
    {
        Int32 num = 0;
        if (a.state < b.state)
        {
            num = -1;
        }
        else if (a.state > b.state)
        {
            num = 1;
        }
        else if (a.quest_status < b.quest_status)
        {
            num = -1;
        }
        else if (a.quest_status > b.quest_status)
        {
            num = 1;
        }
        else if (a.mQuestID < b.mQuestID)
        {
            num = -1;
        }
        else if (a.mQuestID > b.mQuestID)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    private void RenameDailyQuestObj()
    {
        int index = 0;
        foreach (DailyQuestListItem item in dailyQuestList)
        {
            index += 1;
            item.gameObject.name = index.ToString("000");
        }

        for (int i = 0; i < dailyQuestList.Count; ++i)
        {
            // Moving each row to the end in list order makes the hierarchy order match the sorted
            // list.
            dailyQuestList[i].transform.SetAsLastSibling();
        }
    }
}
