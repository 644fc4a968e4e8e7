/*
 * Fills two labels with a skill's name and its description.
 */
using UnityEngine;

internal class BigBossSkillName : MonoBehaviour
{
    public UILabel labelSkillName;
    public UILabel labelSkillDesc;

    public void Play(string name, string desc)
    {
        labelSkillName.text = name;
        labelSkillDesc.text = desc;
    }
}
