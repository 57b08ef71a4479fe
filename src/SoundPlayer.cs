/*
 * Plays a clip once from a pooled object at a given position and deactivates the object after the
 * clip's length, which returns it to the pool.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundPlayer : MonoBehaviour
{
    public void PlayOneTimeAtLocation(AudioClip clip, Vector3 location)
    {
        transform.position = location;
        if (clip != null)
        {
            audio.PlayOneShot(clip);
            Invoke("Disable", clip.length);
        }
    }

    private void OnDisable()
    {
        CancelInvoke("Disable");        
    }
    
    private void Disable()
    {
        gameObject.SetActive(false);
    }
}
