/*
 * Serializable set of audio clips for turns, movement, collisions, criticals and skills; it only
 * holds references and contains no playback logic.
 */
using UnityEngine;

[System.Serializable]
public class SoundClips
{
    public AudioClip  myTurn;
    public AudioClip  enemyTurn;

    public AudioClip  critical;
    public AudioClip  moveStart;
    public AudioClip  moveStartWizard;
    public AudioClip  ready;

    public AudioClip  collisionSameSideCharacter;

    public AudioClip  leaderSkillCommon;
    public AudioClip  leaderskillLightning;
    public AudioClip  leaderskillMeteo;

    public AudioClip  normalState;
}
