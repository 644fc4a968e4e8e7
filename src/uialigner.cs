/*
 * Lays out the active children of alignerRoot that have a BoxCollider in a centered row, spaced 10
 * units apart by collider width, and returns the row's total width.
 */
using System.Collections.Generic;
using UnityEngine;

public class uialigner : MonoBehaviour
{
    public Transform alignerRoot;
	
	void Awake ()
    {
	
	}

    void Start()
    {
    }
	
    public float Refresh()
    {
        float margin = 10.0f;
        float width = 0f;
        float posX = 0f;

        if(alignerRoot != null)
        {
            List<BoxCollider> alignedList = new List<BoxCollider>();
            foreach (Transform tr in alignerRoot.transform)
            {
                // Inactive children and those without a BoxCollider are left where they are.
                if (tr.gameObject.activeSelf)
	            {
                    BoxCollider boxCollider = tr.GetComponent<BoxCollider>();
                    
                    if(boxCollider != null)
                    {
                        alignedList.Add(boxCollider);
                    }            
	            }
            }

            int count = alignedList.Count;
            for (int i = 0; i < count; ++i)
            {
                float sizeX = alignedList[i].size.x;

                width += sizeX;
            }
            // Example: widths 40, 60 and 20 give 120 plus two gaps of 10, so 140; centers land at
            // -50, 10 and 60, spanning -70 to 70.
            width += (count - 1) * margin;


            posX = -1f * width / 2f;

            for (int i = 0; i < count; ++i)
            {
                float sizeX = alignedList[i].size.x;

                alignedList[i].transform.localPosition = new Vector3(posX + sizeX / 2f, alignedList[i].transform.localPosition.y, alignedList[i].transform.localPosition.z);

                posX += sizeX + margin;
            }
        }

        return width;

        
    }
}
