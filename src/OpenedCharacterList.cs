/*
 * Adds one copy of template under this object for each entry in the list, then has the UIGrid
 * reposition the children; with no template it does nothing.
 */
using System.Collections.Generic;

using UnityEngine;



public class OpenedCharacterList : MonoBehaviour
{


    public GameObject template;

    public int maxItemCount = 10;



    public void UpdateList(List<long> openCharacters)

    {
        if (template != null)

        {
            for (int i = 0; i < openCharacters.Count; ++i)

            {
                CommonTools.AddChild(gameObject, template);
            }



            GetComponent<UIGrid>().Reposition();
        }
    }
}
