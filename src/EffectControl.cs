/*
 * Keeps at most one active BuffDebuff per concrete type on this GameObject. ProcessNewEffect
 * starts a new type and refreshes an existing one, discarding the new instance. Update ticks every
 * effect, then drops the finished ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectControl : MonoBehaviour
{
    Dictionary<string, BuffDebuff> effects = new Dictionary<string, BuffDebuff>();
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        foreach(var entry in effects)
        {
            entry.Value.Update();
        }
        // Iterates a copy, because removing entries while enumerating effects itself would throw.
        foreach (var entry in new Dictionary<string, BuffDebuff>(effects))
        {
            if (entry.Value.Finished)
            {
                effects.Remove(entry.Key);
            }
        }
    }

    public void ProcessNewEffect(List<BuffDebuff> newEffects)
    {
        foreach(var effect in newEffects)
        {
            string typeName = effect.GetType().FullName;
            if (!effects.ContainsKey(typeName))
            {
                effects.Add(typeName, effect);
                effect.reciever = this.gameObject;
                effect.Start();
            }
            else
            {
                effects[typeName].Refresh();
            }
        }
    }

    public void RemoveAll()
    {
        foreach (var entry in effects)
        {
            entry.Value.End();
        }
        effects.Clear();
    }
}
