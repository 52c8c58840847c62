/*
 * Base for items cycling through count entries; each horizontal press steps current left or right
 * with wrap-around.
 */
using System;
using UnityEngine;

public abstract class ConfigList : ConfigMenuItem
{
    [Serializable]
    public class ListData<T>
    {
        public T data;
        public string displayName;
        public string localeKey;
    }

    protected int count;
    protected int current;
    protected DescriptionText _description;

    void Update()
    {
        if (GetAxisDown())
        {
            SwitchList(Math.Sign(axis));
        }
    }

    protected virtual void SwitchList(int dir)
    {
        SoundManager.instance.Play("System", "Select");
        // Adding count - 1 steps back without a negative modulo: with count 3 and current 0, a
        // left press gives (0 + 2) % 3 = 2.
        current = (current + (dir > 0 ? 1 : count - 1)) % count;
        GameConfig.instance.isChanged = true;
    }
}
