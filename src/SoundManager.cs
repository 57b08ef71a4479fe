using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Fields

    private static SoundManager instance;
    public GameObject soundPlayerPrefab;
    public AudioClip MenuMusic;
    public AudioClip InGameMusic;

    #endregion

    #region Properties

    public static SoundManager Instance
    {
        get { return instance; }
    }

    public ArcheryGame Game
    {
        get { return ArcheryGame.Instance; }
    }

    #endregion
    
    #region MonoBehaviour messages

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Polling every frame switches the clip by game state; changing the clip stops playback, and
    /// the check at the end restarts it.
    /// </summary>
    public void Update()
    {
        // The default Unity audio mixer does not work properly on Kongregate ending up in skipping or incorrectly loaded audio segments.
        // See Kongregate's support details: http://devs.kongregate.com/viewtopic.php?f=10&p=555#p555
        // To avoid this issue, the manager will play the background audio tracks from scratch by simply checking the game state.
        
        if (Game == null || !audio.enabled)
        {
            return;
        }

        if (Game.IsRoundInProgress())
        {
            if (audio.clip != InGameMusic)
            {
                audio.clip = InGameMusic;
            }
        }
        else
        {
            if (Game.IsGamePaused && audio.clip != MenuMusic)
            {
                // Stopping as the pause switches to the menu music starts it from the beginning.
                audio.Stop();
            }

            if (audio.clip != MenuMusic)
            {
                audio.clip = MenuMusic;
            }
        }

        // Replay the music if we're not playing and the background music should be enabled
        if (audio.clip != null && !audio.isPlaying)
        {
            audio.Play();
        }
    }

    #endregion

    #region Methods
    
    public void PlaySoundOnceWithAudioSource(AudioSource source, AudioClip clip)
    {
        if (!ArcheryGame.Instance.IsSoundEnabled)
        {
            return;
        }

        source.clip = clip;
        source.Play();        
    }

    public void PlaySoundOnce(AudioClip clip, Vector3 location)
    {
        if (!ArcheryGame.Instance.IsSoundEnabled)
        {
            return;
        }
        
        // This throws when every sound player in the pool is busy.
        var soundPlayerObject = GameObjectPool.Instance.Spawn(soundPlayerPrefab, Vector3.zero, Quaternion.identity);
        var soundPlayer = soundPlayerObject.GetComponent<SoundPlayer>();
        if (soundPlayer != null)
        {
            // Enable is called before playing, because PlayOneShot and Invoke need an active
            // object.
            soundPlayer.GetComponent<PooledGameObject>().Enable();
            soundPlayer.PlayOneTimeAtLocation(clip, location);
        }
        else
        {
            Debug.Log("SoundPlayer instance is null.");
        }
    }

    #endregion
}
