/*
 * Tracks whether a pooled copy has been handed out and deactivates it after the lifetime given at
 * checkout. Deactivation by any route clears the in-use flag so the pool can reuse the copy.
 */
using UnityEngine;

public class PooledGameObject : MonoBehaviour
{
    #region Non-Public Fields

    private bool isInUse;
    private float lifetime;
    
    #endregion

    #region Methods

    public void StartUsing(float lifetime)
    {
        isInUse = true;
        this.lifetime = lifetime;
    }

    public void StopUsing()
    {
        if (IsInvoking("Disable"))
        {
            CancelInvoke("Disable");
        }

        isInUse = false;
    }

    public bool IsInUse()
    {
        return isInUse;
    }

    #endregion

    #region MonoBehaviour Messages

    private void OnEnable()
    {
        // A lifetime of 0 or less starts no timer, so the copy stays active until something else
        // deactivates it.
        if (lifetime > 0)
        {
            Invoke("Disable", lifetime);
        }
    }

    private void OnDisable()
    {
        StopUsing();
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
