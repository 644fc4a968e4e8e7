/*
 * Tracks which actors' PivotCollider children are inside this trigger. At the moment chosen by
 * invokeTime it calls DoAction, whose base form plays effectPrefab and effectSound on the target.
 * enteredActors holds every current resident, and thisTimeEnteredActors holds those that arrived
 * since the last OnCharacterActionEnd. TurnStart zones act on residents of the starting side.
 * ActionEnd zones act on newcomers. Always zones act on entry once startgame is true. WarpZone
 * overrides DoAction and calls this base version at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class Zone : MonoBehaviour
{
    public enum InvokeTime
    {
        TurnStart,
        ActionEnd,
        Always,
    }

    public InvokeTime invokeTime;    
    public GameObject effectPrefab;
    public AudioClip effectSound;
    public Dictionary<int, Actor> enteredActors = new Dictionary<int,Actor>();
    /// <summary>
    /// Cleared at the end of each character action, so an actor counts as new only for the action
    /// in which it arrived.
    /// </summary>
    public Dictionary<int, Actor> thisTimeEnteredActors = new Dictionary<int, Actor>();
	
    /// <summary>
    /// Collects actors that enter while startgame is false; exiting removes them.
    /// </summary>
    protected List<Actor> preGamestartActors = new List<Actor>();
    public GameObject zoneEffectPrefab;

    /// <summary>
    /// Until this is true, entering an Always zone does not trigger DoAction.
    /// </summary>
    protected bool startgame;

    public void Awake()
    {
        if (zoneEffectPrefab)
        {
            // The spawned copy keeps the prefab's local offset and scale, now relative to this
            // zone.
            GameObject zoneEffect = UnityEngine.Object.Instantiate(zoneEffectPrefab) as GameObject;
            zoneEffect.transform.parent = transform;
            zoneEffect.transform.localPosition = new Vector3(zoneEffectPrefab.transform.localPosition.x, zoneEffectPrefab.transform.localPosition.y, zoneEffectPrefab.transform.localPosition.z);
            zoneEffect.transform.localScale = zoneEffectPrefab.transform.localScale;
        }

        //안보이기 위해 임의로 Z축 -를 증가.
        Vector3 origin = transform.localPosition;
        // The effect child is parented first, so it moves with the zone when z is set to 10.
        transform.localPosition = new Vector3(origin.x, origin.y, 10f);

    }

    /// <summary>
    /// Fires for every resident of the given side when invokeTime is TurnStart.
    /// </summary>
    public void OnTurnStart(TeamSide teamSide)
    {
        foreach (var kv in enteredActors)
        {
            if( kv.Value.side == teamSide && invokeTime == InvokeTime.TurnStart )
                DoAction(kv.Value);
        }
    }

    public void OnCharacterActionEnd(TeamSide teamSide)
    {
        foreach (var kv in enteredActors)
        {
            // Acts only on actors that entered during this action and are still inside. The set is
            // then cleared whatever invokeTime is.
            if( thisTimeEnteredActors.ContainsKey(kv.Key) && invokeTime == InvokeTime.ActionEnd )
                DoAction(kv.Value);
        }
        thisTimeEnteredActors.Clear();
    }

    public int GetEnteredActor()
    {
        return enteredActors.Count;
    }

	void OnTriggerEnter(Collider other)
	{
        // Only an actor's child named PivotCollider counts, and the Actor is looked up on that
        // child's parent.
        if(other.name != "PivotCollider")
            return;

        Actor Axis = other.transform.parent.GetComponent<Actor>();
        if(!startgame && !preGamestartActors.Contains(Axis))
        {
            preGamestartActors.Add(Axis);
        }

        // With the zone's collider disabled, pre-start actors are still recorded, but the entry is
        // otherwise ignored.
        if (collider.enabled == false)
            return;

        
        if (Axis && Axis.collider.enabled)
        {
            if (!enteredActors.ContainsKey(Axis.GetInstanceID()))
            {
                enteredActors.Add(Axis.GetInstanceID(), Axis);
            }

            if (!thisTimeEnteredActors.ContainsKey(Axis.GetInstanceID()))
            {
                thisTimeEnteredActors.Add(Axis.GetInstanceID(), Axis);
            }

            // 즉시 발동형 zone일 경우 
            if (invokeTime == InvokeTime.Always && startgame && Axis != null)
            {
                DoAction(Axis);
            }
        }
	}

	void OnTriggerExit(Collider other)
	{
        if (other.name != "PivotCollider")
            return;

        Actor Axis = other.transform.parent.GetComponent<Actor>();
        if (!startgame && preGamestartActors.Contains(Axis))
        {
            preGamestartActors.Remove(Axis);
        }

        if (Axis && Axis.collider.enabled)
        {
            exitActor(Axis.GetInstanceID());
        }
	}

    /// <summary>
    /// Removes the ID from both sets; an unknown ID is ignored.
    /// </summary>
    public void exitActor(int instanceID)
    {
        if (enteredActors.ContainsKey(instanceID))
        {
            enteredActors.Remove(instanceID);
        }

        if (thisTimeEnteredActors.ContainsKey(instanceID))
        {
            thisTimeEnteredActors.Remove(instanceID);
        }
    }

    public virtual void DoAction(Actor target)
    {
        // The effect is played on the target's transform, offset by the negative of its
        // boundCenterOffset.
        if (effectPrefab)
			EffectManager.PlayFxEffect(effectPrefab, target.transform, -target.boundCenterOffset, true, 5.0f);
        if (effectSound)
            SoundManager.Inst.Play(effectSound);
    }
}
