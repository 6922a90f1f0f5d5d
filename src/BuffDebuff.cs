/*
 * Base for timed effects on a receiver. Update adds up frame time and calls End once the duration
 * is reached. Refresh restarts the count, and End marks the effect finished and destroys it.
 * Subclasses hook Start and End to send paired messages.
 */
using UnityEngine;

public class BuffDebuff : Object
{
    public GameObject reciever
    {
        get; set;
    }
    public GameObject caster
    {
        get; set;
    }
    public float lastedTime
    {
        get; set;
    }
    protected float alreadyPastedTime;
    protected bool finished;

    public bool Finished
    {
        get
        {
            return finished;
        }
    }

    // Use this for initialization
    public virtual void Start()
    {
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // With lastedTime 3 and 0.02-second frames, End fires on about the 150th update, and the
        // finished flag keeps it from firing again.
        alreadyPastedTime += Time.deltaTime;
        if(!finished && alreadyPastedTime >= lastedTime)
        {
            End();
        }
    }
    public virtual void End()
    {
        finished = true;
        DestroyObject(this);
    }

    public virtual void Refresh()
    {
        alreadyPastedTime = 0;
    }

    /// <summary>
    /// The base returns null; subclasses that override it copy the duration and caster but not the
    /// receiver.
    /// </summary>
    public virtual BuffDebuff CloneNew()
    {
        return null;
    }
}
