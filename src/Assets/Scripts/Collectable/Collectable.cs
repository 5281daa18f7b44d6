/*
 * Base for pickups: Collect or a trigger entry marks the item collected, runs the subclass hook
 * and raises a static callback.
 */
using UnityEngine;

public abstract class Collectable : MonoBehaviour
{
    public static System.Action<Collectable, GameObject> OnItemCollected;

    protected bool collected = false;
	protected bool collectable = true;

    protected abstract void OnCollected(GameObject collector);

    public void Collect(GameObject collector)
    {
        collected = true;
        OnCollected(collector);
        if (OnItemCollected != null)
        {
            OnItemCollected(this, collector);
        }
    }

    /// <summary>
    /// Ignored after collection; here the callback fires before OnCollected, the reverse of
    /// Collect's order.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider trigger)
    {
        if (!collected)
        {
            collected = true;

            if (OnItemCollected != null)
            {
                OnItemCollected(this, trigger.gameObject);
            }

            OnCollected(trigger.gameObject);
        }
    }
}
