using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the speakers of the scene's overhead dialogue (ChatParticipant registers itself).
/// </summary>
public class ChatManager : MonoBehaviour
{
	public static ChatManager instance;

	List<ChatParticipant> participants = new List<ChatParticipant>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void AddParticipant(ChatParticipant participant)
	{
		if (!participants.Contains(participant))
			participants.Add(participant);
	}
}
