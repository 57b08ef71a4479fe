/*
 * Drives the first-person bow as a state machine kept in currentBowState. Update reads the fire
 * button each frame and starts coroutines: holding walks Idle, ToPosition, Drawing and Aiming;
 * releasing while drawing or aiming runs Releasing, Reloading and back to Idle; releasing during
 * ToPosition puts the bow away through FromPosition. While drawing, both cameras zoom toward
 * minimumFov over the drawing animation's real length, and mouse movement raises or lowers a
 * normalized aim spread. On release, the draw time sets the arrow's launch speed and the spread
 * tilts its direction. Round end and pause hide the hands by disabling the first-person camera.
 */
using UnityEngine;
using System.Collections;

public class ArcheryPlayerController : MonoBehaviour
{
    // Animation names need to exactly match the ones in Animation list.
    private string idleAnimationName = "idle";
    private string toPositionAnimationName = "to_position";
    private string drawingAnimationName = "drawing";
    private string releasingAnimationName = "release";
    private string reloadingAnimationName = "reload";
    private string aimingAnimationName = "aiming";

    private ShakingHandsBehaviour shakingHandsBehaviour;

    // Increase this value to decrease animation duration.
    public float reloadAnimationsSpeed = 1.0f;
    /// <summary>
    /// Speed of a fully drawn arrow; LaunchArrow scales it between 15% and 100% of this value by
    /// the draw ratio.
    /// </summary>
    public float arrowSpeed = 60.0f;

    // Just a procedural forget-me-not to weigh down the aiming process a little.
    private float MaximumNormalizedAimSpread = 1.0f;

    // This game object contains upper part of bow and the arrow that gets slightly drawn before releasing.
    public GameObject animatedArrow;
    /// <summary>
    /// Spawned through GameObjectPool at projectileStartPositionReference, facing along fppCamera's
    /// rotation.
    /// </summary>
    public GameObject projectilePrefab;
    public Transform projectileStartPositionReference;

    // FPP stands for first-person perspective.
    public Camera fppCamera;
    /// <summary>
    /// Always gets the same field of view as fppCamera, so the world and the hands zoom together.
    /// </summary>
    public Camera environmentCamera;

    // FOV stands for field of view.
    private float baseFov = 60.0f;
    /// <summary>
    /// Field of view reached at the end of the drawing animation; UpdateZoom never goes below it.
    /// </summary>
    private float minimumFov = 30.0f;

    public Animation animation;

    public AudioClip drawingSound;
    public AudioClip releaseSound;

    private float zoomingStartTime;

    /// <summary>
    /// Latched by ProcessInput: a press counts only once the round has begun, and a release always
    /// clears it.
    /// </summary>
    private bool isFireButtonDown;

    private BowState currentBowState = BowState.Idle;

    /// <summary>
    /// Counter stamped on each PrepareShotAsync run, wrapping at 30; a run keeps advancing only
    /// while no newer run has started.
    /// </summary>
    private int currentPrepareShotMethodIndex;

    private float drawingStartTime;
    private float drawingStopTime;
    /// <summary>
    /// Full-draw time in seconds; draws that last this long or longer give a stretch ratio of 1 in
    /// LaunchArrow.
    /// </summary>
    private float drawingAnimationTime = 0;

    // How spread the arrow flight will be. 0 is minimum spread and 1 is maximum spread.
    private float currentNormalizedAimSpread;
    /// <summary>
    /// Per-frame change of the spread, kept within -0.05 to 0.1.
    /// </summary>
    private float aimSpreadVelocity;

    private bool isZoomingIn;
    /// <summary>
    /// Degrees per second added to the field of view while zooming; negative, so the view narrows.
    /// </summary>
    private float zoomingInSpeed;

    // Use this for initialization
    void Start()
    {
        // Hands stay hidden until Update sees that the round has begun.
        SetHandsVisible(false);

        shakingHandsBehaviour = GetComponent<ShakingHandsBehaviour>();

        // ClampForever holds the clip at its last frame after playing, which keeps the raised pose
        // and leaves its time for PutBowAwayAsync to rewind.
        animation[toPositionAnimationName].wrapMode = WrapMode.ClampForever;
        
        // Measured here, before the speeds below are assigned, so it uses the clip speed in effect
        // at this point.
        drawingAnimationTime = GetActualAnimationLength(drawingAnimationName);

        animation[drawingAnimationName].speed = reloadAnimationsSpeed;
        animation[toPositionAnimationName].speed = reloadAnimationsSpeed;
        animation[drawingAnimationName].speed = reloadAnimationsSpeed;
        animation[reloadingAnimationName].speed = reloadAnimationsSpeed;
        animation[releasingAnimationName].speed = reloadAnimationsSpeed;
    }

    /// <summary>
    /// Runs only once the round has begun. Slow mouse movement shrinks the spread and fast movement
    /// grows it; the turning point is where 0.75 times (|Mouse X| + |Mouse Y|) equals 1, that is,
    /// an axis sum of 4/3.
    /// </summary>
    private void UpdateAimSpread()
    {
        if (ArcheryGame.Instance.HasRoundBegun())
        {
            float mouseDirectionX = Input.GetAxis("Mouse X");
            float mouseDirectionY = Input.GetAxis("Mouse Y");
            float cameraRotationSpeedMultiplier = 0.75f * (Mathf.Abs(mouseDirectionX) + Mathf.Abs(mouseDirectionY));

            // A still mouse gives a multiplier of 0, hence -1.25, so at deltaTime 0.02 the step is
            // 0.5 * -1.25 * 0.02 = -0.0125. An axis sum of 4 gives 3, hence +2.5 and a step of
            // +0.025.
            float normalizedMultiplier = -1.25f + 1.25f * cameraRotationSpeedMultiplier;
            var aimSpreadChangeMultiplier = 0.5f;
            var aimSpreadVelocityNew = aimSpreadChangeMultiplier * normalizedMultiplier * Time.deltaTime;
            // Bounds a single frame's change, so a long frame cannot jump the spread far.
            aimSpreadVelocity = Mathf.Clamp(aimSpreadVelocityNew, -0.05f, 0.1f);

            var currentNormalizedAimSpreadNew = currentNormalizedAimSpread + aimSpreadVelocity;

            // The spread always stays between 0 and MaximumNormalizedAimSpread.
            currentNormalizedAimSpread = Mathf.Clamp(currentNormalizedAimSpreadNew, 0.0f, MaximumNormalizedAimSpread);
        }
    }

    public float GetNormalizedAimSpread()
    {
        return currentNormalizedAimSpread;
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read before the early return below, so button state and the Pause button are
        // still polled on paused or ended frames.
        ProcessInput();

        if (ArcheryGame.Instance.HasRoundEnded() || ArcheryGame.Instance.IsGamePaused)
        {
            // We need to switch off the hands before tweening FOV, because otherwise field of
            // view change will be noticeable with both cameras overlapping each other.

            if (AreHandsVisible())
            {
                SetHandsVisible(false);
            }

            return;
        }
        else
        {
            // Hands are shown again only once the round has begun and play is not paused or over.
            if (ArcheryGame.Instance.HasRoundBegun() && !AreHandsVisible())
            {
                SetHandsVisible(true);
            }
        }

        // Spread and zoom advance only on frames where play is active.
        UpdateAimSpread();
        UpdateZoom();

        // While fire is held, Idle starts a new shot preparation, and Aiming starts the hand shake
        // once if it is not already running.
        if (isFireButtonDown)
        {
            if (currentBowState == BowState.Idle)
            {
                // The coroutine sets ToPosition before its first yield, so on later frames the
                // state is no longer Idle and the held button starts no second run.
                StartCoroutine(PrepareShotAsync());
            }
            else if (currentBowState == BowState.Aiming && !shakingHandsBehaviour.IsWorking())
            {
                // Shaking begins only after the player has held through the whole drawing
                // animation.
                shakingHandsBehaviour.StartShakingHands();
            }
        }
        else
        {
            // A release in Drawing fires immediately too; the shorter draw time then lowers the
            // launch speed.
            if (currentBowState == BowState.Drawing || currentBowState == BowState.Aiming)
            {
                ResetZoom();

                // Stamped before the coroutine starts, because LaunchArrow runs inside it before
                // its first yield and reads this value.
                drawingStopTime = Time.time;

                StartCoroutine(ProcessShotAsync());

                // Snaps the hands back to their base pose and ends the shake on its next arrival.
                shakingHandsBehaviour.StopShakingHands();
            }
            else if (currentBowState == BowState.ToPosition)
            {
                ResetZoom();
                drawingStopTime = Time.time;
                StartCoroutine(PutBowAwayAsync());
            }
        }
    }

    /// <summary>
    /// Before the round begins a press returns early, so the button never latches; a release always
    /// clears it.
    /// </summary>
    private void ProcessInput()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            if (!ArcheryGame.Instance.HasRoundBegun())
            {
                return;
            }

            isFireButtonDown = true;
        }
        else if (Input.GetButtonUp("Fire1"))
        {
            isFireButtonDown = false;
        }

        // Pause toggles on button release, and only while a round is in progress.
        if (Input.GetButtonUp("Pause") && ArcheryGame.Instance.IsRoundInProgress())
        {
            ArcheryGame.Instance.ToggleGamePaused();
        }
    }

    /// <summary>
    /// Sets a rate that takes the view from baseFov to minimumFov over the drawing animation. With
    /// the default 60 and 30 and a 1.5 s clip, the rate is -30 / 1.5 = -20 degrees per second.
    /// </summary>
    private void StartZoom()
    {
        var actualDrawingAnimationLength = GetActualAnimationLength(drawingAnimationName);

        zoomingInSpeed = (minimumFov - baseFov) / actualDrawingAnimationLength;
        isZoomingIn = true;
    }

    private void UpdateZoom()
    {
        if (isZoomingIn)
        {
            var fieldOfViewDelta = zoomingInSpeed * Time.deltaTime;
            // Max stops the narrowing at minimumFov; zooming stays on at that floor until
            // ResetZoom.
            var resultFieldOfView = Mathf.Max(fppCamera.fieldOfView + fieldOfViewDelta, minimumFov);
            
            SetFieldOfView(resultFieldOfView);
        }
    }

    private void SetFieldOfView(float newFieldOfView)
    {
        fppCamera.fieldOfView = newFieldOfView;
        environmentCamera.fieldOfView = newFieldOfView;
    }

    /// <summary>
    /// Restores baseFov at once rather than easing back, and stops further zooming.
    /// </summary>
    private void ResetZoom()
    {
        isZoomingIn = false;
        zoomingInSpeed = 0.0f;

        SetFieldOfView(baseFov);
    }

    /// <summary>
    /// Plays to_position backward from the point it has reached. The speed is negated, the wait is
    /// taken from the clip's current time, and then the speed sign is restored so the next forward
    /// Play runs normally.
    /// </summary>
    private IEnumerator PutBowAwayAsync()
    {
        currentBowState = BowState.FromPosition;

        // Abs before negating keeps the speed negative even if it was already negative.
        animation[toPositionAnimationName].speed = -1.0f * Mathf.Abs(animation[toPositionAnimationName].speed);

        yield return new WaitForSeconds(animation[toPositionAnimationName].time * Time.timeScale);

        // Restores a positive speed so the next Play of this clip runs forward.
        animation[toPositionAnimationName].speed = Mathf.Abs(animation[toPositionAnimationName].speed);

        GoToIdle();
    }

    /// <summary>
    /// Example: a press starts run 1, a release during ToPosition puts the bow away, and a second
    /// press starts run 2. When run 1 wakes, its index 1 no longer matches 2, so only run 2
    /// advances.
    /// </summary>
    private IEnumerator PrepareShotAsync()
    {
        currentPrepareShotMethodIndex = (currentPrepareShotMethodIndex + 1) % 30;
        var index = currentPrepareShotMethodIndex;

        if (currentBowState == BowState.Idle)
        {
            currentBowState = BowState.ToPosition;
            animation.Play(toPositionAnimationName, PlayMode.StopAll);
            // Waits the real length of to_position, adjusted for speed and timeScale, before
            // drawing.
            yield return new WaitForSeconds(GetActualAnimationLength(toPositionAnimationName));
        }

        // Both checks must hold; a release meanwhile changes the state, and a newer run changes
        // the index.
        if (currentBowState == BowState.ToPosition && index == currentPrepareShotMethodIndex)
        {
            StartZoom();
            drawingStartTime = Time.time;

            PlayAudioClip(drawingSound);

            // Every draw starts at three quarters of the maximum spread, and UpdateAimSpread moves
            // it from there.
            currentNormalizedAimSpread = MaximumNormalizedAimSpread * 0.75f;

            currentBowState = BowState.Drawing;

            animation.Play(drawingAnimationName, PlayMode.StopAll);

            yield return new WaitForSeconds(GetActualAnimationLength(drawingAnimationName));
        }

        // Aiming is reached only if the button was held through the full drawing animation.
        if (currentBowState == BowState.Drawing && index == currentPrepareShotMethodIndex)
        {
            currentBowState = BowState.Aiming;
            animation.Play(aimingAnimationName, PlayMode.StopAll);
        }
    }

    /// <summary>
    /// Fires at once, then plays release and then reload. The animated arrow reappears 30% of the
    /// way into reload, and the bow returns to Idle at the end. With a 1 s reload clip that is at
    /// 0.3 s and 1.0 s.
    /// </summary>
    private IEnumerator ProcessShotAsync()
    {
        PlayAudioClip(releaseSound);

        LaunchArrow();

        currentBowState = BowState.Releasing;

        animation.Play(releasingAnimationName, PlayMode.StopAll);

        yield return new WaitForSeconds(GetActualAnimationLength(releasingAnimationName));

        currentBowState = BowState.Reloading;

        animation.Play(reloadingAnimationName, PlayMode.StopAll);

        // Both parts come from the real reload length, so together they cover the whole clip.
        float timeToShowArrow = GetActualAnimationLength(reloadingAnimationName) * 0.3f;
        float timeToFinishReloading = GetActualAnimationLength(reloadingAnimationName) * 0.7f;

        yield return new WaitForSeconds(timeToShowArrow);

        // Don't show the arrow again if round has just ended.
        SetAnimatedArrowVisible(!ArcheryGame.Instance.HasRoundEnded());

        yield return new WaitForSeconds(timeToFinishReloading);

        GoToIdle();
    }

    private void GoToIdle()
    {
        currentBowState = BowState.Idle;
        animation.Play(idleAnimationName, PlayMode.StopAll);
    }

    /// <summary>
    /// The arrow spawns at the reference point with the camera's rotation. Its speed comes from the
    /// draw ratio. Example with a 1 s full draw and arrowSpeed 60: a 0.5 s hold gives ratio 0.5 and
    /// (0.15 + 0.425) * 60 = 34.5; the 0.1 s floor gives 14.1; a full draw gives 60.
    /// </summary>
    private void LaunchArrow()
    {
        var cameraTransform = fppCamera.transform;
        var projectile = GameObjectPool.Instance.Spawn(projectilePrefab, projectileStartPositionReference.position, cameraTransform.rotation);
        var arrow = projectile.GetComponent<ArrowProjectile>();

        // How strong bow is stretched.
        var stretchedRatio = (Mathf.Clamp(drawingStopTime - drawingStartTime, 0.1f, drawingAnimationTime)) / drawingAnimationTime;

        // How strong will arrow be launched,
        var launchSpeed = (0.15f + 0.85f * stretchedRatio) * arrowSpeed;

        // The spread offset is added to forward in camera space and then rotated into the world.
        // Normalizing means it only tilts the direction, while the speed stays launchSpeed.
        var arrowVelocity = launchSpeed * (cameraTransform.rotation * (Vector3.forward + CalculateAimSpread())).normalized;
        arrow.SetVelocity(arrowVelocity);

        // The pooled arrow is enabled only after its velocity has been set.
        arrow.GetComponent<PooledGameObject>().Enable();

        // Hides the bow's animated arrow until ProcessShotAsync shows it again during reload.
        SetAnimatedArrowVisible(false);
    }

    /// <summary>
    /// Picks X uniformly within ±spread, then Y uniformly within the circle's height at that X, so
    /// the offset lies inside a disc of radius spread. Spread ranges from 0.015 to 0.035 at
    /// maximum, a tilt of about 2 degrees.
    /// </summary>
    private Vector3 CalculateAimSpread()
    {
        float minimumSpread = 0.015f;
        float spread = minimumSpread + (0.02f * currentNormalizedAimSpread);

        float circleX = Random.Range(-spread, spread);
        float circleY = Mathf.Sqrt((spread * spread) - (circleX * circleX));

        var randomY = Random.Range(-circleY, circleY);

        return new Vector3(circleX, randomY, 0.0f);
    }

    public BowState GetCurrentBowState()
    {
        return currentBowState;
    }

    /// <summary>
    /// Hand visibility is the same thing as whether fppCamera is enabled.
    /// </summary>
    public bool AreHandsVisible()
    {
        return fppCamera.enabled;
    }

    private void SetHandsVisible(bool visible)
    {
        fppCamera.enabled = visible;
    }

    private void SetAnimatedArrowVisible(bool visible)
    {
        animatedArrow.renderer.enabled = visible;
    }

    /// <summary>
    /// Plays through this object's own AudioSource.
    /// </summary>
    private void PlayAudioClip(AudioClip clip)
    {
        SoundManager.Instance.PlaySoundOnceWithAudioSource(audio, clip);
    }

    /// <summary>
    /// Returns the clip length adjusted for its speed and timeScale: a 2 s clip at speed 2 and
    /// timeScale 1 gives 1 s. A missing clip or a non-positive speed logs an error and returns 0,
    /// so waits based on it end at once.
    /// </summary>
    private float GetActualAnimationLength(string animationName)
    {
        var anim = animation[animationName];
        if (anim == null)
        {
            Debug.LogError("Couldn't find animation with name: " + animationName);
            return 0.0f;
        }

        var animSpeed = anim.speed;
        if (animSpeed <= 0.0f)
        {
            Debug.LogError("Speed of animation '" + animationName + "' is " + animSpeed);
            return 0.0f;
        }

        // Essentially, if timeScale is 0.0f, we would still like to return actual animation length, as player would still like
        // to see animation, but by default this length is divided by 0.0f and we would get Infinity, so this will just produce a fix
        // that will still return actual animation length.

        var actualTimeScale = Time.timeScale > 0.0f ? Time.timeScale : 1.0f;
        if (actualTimeScale != Time.timeScale)
        {
            Debug.LogWarning("Time.timeScale is " + Time.timeScale + ". Setting timeScale for animation length to " + actualTimeScale + " as workaround.");
        }
        
        return actualTimeScale / animSpeed * anim.length;
    }
}
