/*
 * A Character that starts with 100000000 hp and whose buffed power stat SetPower overwrites.
 */
using UnityEngine;

public class DummyCharacter : Character
{
    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        hp = 100000000;
    }

    public void SetPower(int power)
    {
        statsBuffed[(int)eStatType.Power] = power;
    }

 
}
