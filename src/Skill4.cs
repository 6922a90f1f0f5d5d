/*
 * Sets the save key and, when level is -1, reads the stored level, defaulting to 1.
 */
using UnityEngine;


public class Skill4 : Skill
{
    public Skill4()
    {
        keyName = "SkillLevel4";
        if (level == -1)
            level = PlayerPrefs.GetInt(keyName, 1);
    }
}
