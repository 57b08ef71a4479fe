/*
 * Plays one music piece by enabling or disabling the attached audio source and mirroring that in
 * the animator's IsPlaying flag, which the property reads back. Awake starts the piece stopped.
 * Mute is set separately and is left unchanged by starting and stopping.
 */
using UnityEngine;

public class ArcheryMusicPiecePlayer : MonoBehaviour
{
    private const string IsPlayingAnimatorName = "IsPlaying";

    #region Computed
    private Animator _animator;
    #endregion


    #region Properties
    public bool IsPlaying
    {
        get { return _animator.GetBool(IsPlayingAnimatorName); }
        private set { _animator.SetBool(IsPlayingAnimatorName, value); }
    }
    #endregion

    #region Unity
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        
        audio.enabled = false;
        IsPlaying = false;
    }
    #endregion

    #region Public methods
    public void StartPlaying()
    {
        audio.enabled = true;
        IsPlaying = true;
    }

    public void StopPlaying()
    {
        audio.enabled = false;
        IsPlaying = false;
    }
    
    public void SetMuted(bool isMuted)
    {
        audio.mute = isMuted;
    }
    #endregion
}
