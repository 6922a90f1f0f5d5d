using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the timed effects on one unit, keeping at most one effect per concrete type.
/// </summary>
public class EffectControl : MonoBehaviour
{
    Dictionary<string, BuffDebuff> effects = new Dictionary<string, BuffDebuff>();
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        foreach(var i in effects)
        {
            i.Value.Update();
        }
        // Iterates over a copy, since removing from a dictionary while enumerating it throws.
        foreach (var i in new Dictionary<string, BuffDebuff>(effects))
        {
            if (i.Value.Finished)
            {
                effects.Remove(i.Key);
            }
        }
    }

    public void ProcessNewEffect(List<BuffDebuff> blist)
    {
        foreach(var i in blist)
        {
            // Keyed by runtime type, so a second effect of the same type refreshes the first
            // instead of stacking, and the new instance is dropped.
            string typeName = i.GetType().FullName;
            if (!effects.ContainsKey(typeName))
            {
                effects.Add(typeName, i);
                i.reciever = this.gameObject;
                i.Start();
            }
            else
            {
                effects[typeName].Refresh();
            }
        }
    }

    public void RemoveAll()
    {
        foreach (var i in effects)
        {
            // Ends every effect even if unfinished, then forgets them all.
            i.Value.End();
        }
        effects.Clear();
    }
}
