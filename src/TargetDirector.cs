/*
 * Periodically activates random pop-up targets while a round is in progress, with at most four up
 * at once. After 0.5 s and then every targetActivationInterval, it picks uniformly among targets
 * whose CanBeActivated is set. It draws from WarmupTargets until WarmupActivationCounts
 * activations have happened, and from every child UpDownArcheryTargetController after that. The
 * active count rises on each activation and falls on each child's TargetWentDown.
 */
using UnityEngine;

public class TargetDirector : MonoBehaviour
{
    public float targetActivationInterval = 0.5f;

    private const int MaximumSimultaneouslyActivatedTargetsCount = 4;

    public UpDownArcheryTargetController[] WarmupTargets;
    private UpDownArcheryTargetController[] _warmupActivatableTargets;
    public int WarmupActivationCounts;
    /// <summary>
    /// Decremented on every activation and allowed to go negative; a WarmupActivationCounts of 0
    /// means there is no warmup.
    /// </summary>
    private int _remainingWarmupActivationsCount;

    private UpDownArcheryTargetController[] _targets;
    /// <summary>
    /// Scratch arrays reused each tick; entries past the current fill are stale and never read.
    /// </summary>
    private UpDownArcheryTargetController[] _activatableTargets;
    private int _currentlyActivatedTargetsCount;

    void Start()
    {
        _currentlyActivatedTargetsCount = 0;
        _remainingWarmupActivationsCount = WarmupActivationCounts;

        // Groups subscribe to target events before the count handler below is attached.
        var allTargetGroups = GetComponentsInChildren<TargetGroup>();
        foreach (var targetGroup in allTargetGroups)
        {
            targetGroup.Initialize();
        }

        _warmupActivatableTargets = new UpDownArcheryTargetController[WarmupTargets.Length];
       
        _targets = GetComponentsInChildren<UpDownArcheryTargetController>();
        
        foreach (var target in _targets)
        {
            target.TargetWentDown += (downTarget) =>
            {
                _currentlyActivatedTargetsCount--;
            };
        }

        _activatableTargets = new UpDownArcheryTargetController[_targets.Length];

        // Called by method name.
        InvokeRepeating("SelectAndActivateTarget", 0.5f, targetActivationInterval);
    }

    void SelectAndActivateTarget()
    {
        if (!ArcheryGame.Instance.IsRoundInProgress())
        {
            return;
        }

        if (_currentlyActivatedTargetsCount >= MaximumSimultaneouslyActivatedTargetsCount)
        {
            return;
        }
    
        var targetsPool = GetTargetsPool();
        var activatableTargetsPool = GetActivatableTargetsPool();

        // Holds the last filled index, not the count, so it starts at -1; three activatable
        // targets leave it at 2, and Random.Range(0, 3) picks 0 to 2.
        int activatableTargetsCount = -1;
        foreach (var target in targetsPool)
        {
            if (!target.CanBeActivated)
            {
                continue;
            }

            activatableTargetsCount++;
            activatableTargetsPool[activatableTargetsCount] = target;
        }

        // No eligible target means this tick does nothing, and the warmup count is not spent.
        if (activatableTargetsCount < 0)
        {
            return;
        }

        var targetIndexToActivate = Random.Range(0, activatableTargetsCount + 1);
        if (activatableTargetsCount > -1) {
            targetIndexToActivate = targetIndexToActivate % (activatableTargetsCount + 1);
        } 
        
        activatableTargetsPool[targetIndexToActivate].Activate();
        _currentlyActivatedTargetsCount++;

        _remainingWarmupActivationsCount--;
    }

    UpDownArcheryTargetController[] GetTargetsPool()
    {
        return IsWarmupOver() ? _targets : WarmupTargets;
    }

    UpDownArcheryTargetController[] GetActivatableTargetsPool()
    {
        return IsWarmupOver() ? _activatableTargets : _warmupActivatableTargets;
    }

    private bool IsWarmupOver()
    {
        return _remainingWarmupActivationsCount <= 0;
    }
}
