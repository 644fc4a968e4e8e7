/*
 * Registers user and com spawn slots and records every slot's position. Registration links each
 * slot back to this manager and disables the colliders of its slotted character; RemoveSlots turns
 * them back on. selectedSlotIndex, where -1 means nothing is selected, is shared with
 * SpawnSlot.OnMouseDown to run the two-click swap. User slots get a marker image and an arrow; com
 * slots get neither.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnSlotManager : MonoBehaviour {
    public GameObject spawnSlotImagePrefab;
    private List<SpawnSlot> _userSpawnSlotList = new List<SpawnSlot>();
    private List<SpawnSlot> _comSpawnSlotList = new List<SpawnSlot>();
    /// <summary>
    /// Positions of all registered slots of both sides in registration order. RemoveSlots does not
    /// clear it.
    /// </summary>
    private List<Vector3> outboundSlotPosition = new List<Vector3>();
    public int selectedSlotIndex { get; set; }
    void Awake()
    {
        selectedSlotIndex = -1;
    }

	public List<Vector3> GetSpawnSlot()
	{
		return outboundSlotPosition;
	}
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so idx is in [0, Count); at least one
	/// slot must be registered.
	/// </summary>
	public Vector3 GetRandomSpawnSlot()
	{
		int idx = Random.Range( 0, outboundSlotPosition.Count);
		return outboundSlotPosition[idx];
	}

    /// <summary>
    /// The index matches the list position because AddUserTeamSpawnSlot assigns index = Count just
    /// before adding.
    /// </summary>
    public SpawnSlot GetHomeSpawnSlot(int index)
    {
        return _userSpawnSlotList[index];
    }

    /// <summary>
    /// User slots are destroyed and their list cleared. Com slots are only deactivated and stay
    /// listed.
    /// </summary>
    public void RemoveSlots()
    {
		for( int i = 0; i < _userSpawnSlotList.Count; i++ )
		{
			if (_userSpawnSlotList[i].slottedCharacter != null)
			{
				Collider[] colliders = _userSpawnSlotList[i].slottedCharacter.GetComponentsInChildren<Collider>();
				foreach (Collider col in colliders)
				{
					col.enabled = true;
				}
			}
			Destroy(_userSpawnSlotList[i].gameObject );
		}
		_userSpawnSlotList.Clear();
   
		for( int i = 0; i < _comSpawnSlotList.Count; i++ )
		{
			if (_comSpawnSlotList[i].slottedCharacter != null)
			{
				Collider[] colliders = _comSpawnSlotList[i].slottedCharacter.GetComponentsInChildren<Collider>();
				foreach (Collider col in colliders)
				{
					col.enabled = true;
				}
			}
			
			
			_comSpawnSlotList[i].gameObject.SetActive(false);
		}
    }

    public void AddUserTeamSpawnSlot(SpawnSlot spawnSlot, Character slottedCharacter)
    {
        // Reuses a marker image already under the slot, or else instantiates one from the prefab.
        // The image must contain a child named "Arrow".
        Transform imageTransform = spawnSlot.transform.FindChild("SpawnSlot(Clone)");
        GameObject spawnSlotImage;
        if(imageTransform == null)
        {
            spawnSlotImage = Instantiate(spawnSlotImagePrefab) as GameObject;
            imageTransform = spawnSlotImage.transform;
        }
        imageTransform.parent = spawnSlot.transform;

        Vector3 newPos = spawnSlot.transform.position;
        // z = 1 keeps the image at a different depth from the characters, which sit at z 0.
        newPos.z = 1;
        imageTransform.position = newPos;

        spawnSlot.index = _userSpawnSlotList.Count;
        spawnSlot.spawnSlotManager = this;
        spawnSlot.arrow = imageTransform.FindChild("Arrow").gameObject;
        spawnSlot.EnableArrow(false);
        spawnSlot.slottedCharacter = slottedCharacter;
        if (spawnSlot.slottedCharacter != null)
        {
            Collider[] colliders = slottedCharacter.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
				// Colliders named PivotCollider stay enabled on user characters, while com
				// characters get every collider disabled.
				if (col.name != "PivotCollider") {
					col.enabled = false;
				}
            }
        }
        _userSpawnSlotList.Add(spawnSlot);
		outboundSlotPosition.Add( spawnSlot.transform.position );
    }
    public void AddComTeamSpawnSlot(SpawnSlot spawnSlot, Character slottedCharacter)
    {
        spawnSlot.spawnSlotManager = this;
        spawnSlot.slottedCharacter = slottedCharacter;
        if (spawnSlot.slottedCharacter != null)
        {
            Collider[] colliders = slottedCharacter.GetComponentsInChildren<Collider>();
            foreach (Collider col in colliders)
            {
                col.enabled = false;
            }
        }
        _comSpawnSlotList.Add(spawnSlot);
		outboundSlotPosition.Add( spawnSlot.transform.position );
    }

    /// <summary>
    /// The selected slot's arrow is always hidden and every other user slot follows enabled.
    /// Example: with slot 2 selected, enabling shows arrows on all slots except 2.
    /// </summary>
    public void EnableUserTeamArrow(bool enabled)
    {
        foreach (SpawnSlot spawnSlot in _userSpawnSlotList)
        {
            if(selectedSlotIndex == spawnSlot.index)
            {
                spawnSlot.EnableArrow(false);
            }
            else
            {
                spawnSlot.EnableArrow(enabled);
            }
        }
    }
}
