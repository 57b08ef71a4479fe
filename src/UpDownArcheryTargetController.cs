/*
 * Drives a pop-up target through activation, optional movement and deactivation, with
 * TargetUpDownBehaviour animating the raise and lower. Activate works only when CanBeActivated is
 * set; it resets the position, enables collisions and renderers, and starts raising. A moving
 * target starts travelling once fully up, while a static one schedules StopMoving after a fixed
 * delay. StopMoving lowers the target, and once it is down, Deactivate hides it, disables
 * collisions and makes it activatable again. A hit on an active target stops it early.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(TargetUpDownBehaviour))]
public class UpDownArcheryTargetController : ArcheryTargetController 
{
    private const string StopMovingMethodName = "StopMoving";

    private const float StayUpTimeSeconds = 7;

    private MeshRenderer[] targetBodyRenderers;

    private TargetUpDownBehaviour upDownBehaviour;

    #region Configuration

    public bool shouldReturnToInitialPosition;
    public bool shouldGoDownWhenFinishedMoving = true;
    public Vector3 destinationPosition;
    public float moveSpeed;

    #endregion

    #region Computed

    public event TargetWentDownEventHandler TargetWentDown;
    public event TargetWentUpEventHandler TargetWentUp;

    private Vector3 moveDirection;
    private Vector3 initialPosition;
    private Vector3 targetPosition;
    private bool isMoving;

    public bool CanBeActivated { get; set; }
    public bool IsActive { get; private set; }

    private Vector3 CurrentPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    private Rigidbody[] _rigidBodies;

    #endregion

    #region Unity

    private void Awake()
    {
        _rigidBodies = GetComponentsInChildren<Rigidbody>();
    }

    protected void Start()
    {
        base.Start();
        initialPosition = new Vector3(CurrentPosition.x, CurrentPosition.y, CurrentPosition.z);
        upDownBehaviour = GetComponent<TargetUpDownBehaviour>();
        
        targetBodyRenderers = GetComponentsInChildren<MeshRenderer>();

        // Starting deactivated also fires TargetWentDown and leaves CanBeActivated true.
        Deactivate();
    }

    #endregion

    public void Activate()
    {
		if (!CanBeActivated) {
			return;
		}

        CurrentPosition = initialPosition;

        SetShouldDetectCollisions(true);
        ShowTarget();
        
        IsActive = true;
        // Clearing the flag turns repeat Activate calls into no-ops until Deactivate sets it
        // again.
        CanBeActivated = false;

		if (!IsMovingTarget) {
			// A static target stays up for seven seconds from the start of the raise, then lowers.
			// The method is found by the name held in StopMovingMethodName, so renaming StopMoving
			// requires changing that constant.
			Invoke(StopMovingMethodName, StayUpTimeSeconds);
		}

        upDownBehaviour.RotateToUpPosition( () =>
        {
            StartMoving(0f);
        });
        
        // Raised as soon as raising begins, not when the up rotation finishes.
        OnWentUp();
    }

    public void Deactivate()
    {
        HideTarget();

        IsActive = false;
        SetShouldDetectCollisions(false);

        CanBeActivated = true;

        if (IsInvoking(StopMovingMethodName))
        {
            CancelInvoke(StopMovingMethodName);            
        }

        OnWentDown();
    }

    public override void ProcessHit(HitReceiver hitReceiver, GameObject projectilePropPrefab, Vector3 hitLocation, Vector3 hitDirection)
    {
        if (!IsActive)
        {
            return;
        }

        base.ProcessHit(hitReceiver, projectilePropPrefab, hitLocation, hitDirection);
        
        // Stopping lowers the target, and the down callback then deactivates it.
        StopMoving();
    }

    private void StartMoving(float delay)
    {
		if (!IsMovingTarget) {
			return;
		}

        targetPosition = destinationPosition;
        // The direction is computed once and normalized, so speed does not depend on the distance
        // to travel.
        moveDirection = targetPosition - CurrentPosition;
        moveDirection.Normalize();

        isMoving = true;
    }

    private void Move()
    {
        // moveSpeed is in units per second along the fixed direction: speed 2 over a 0.5 s frame
        // moves 1 unit.
        CurrentPosition += (moveDirection * moveSpeed) * Time.deltaTime;
    }

    private void StopMoving()
    {
        isMoving = false;
        
        upDownBehaviour.RotateToDownPosition(() => { Deactivate(); } );
    }

    private void ShowTarget()
    {
        foreach (MeshRenderer renderer in targetBodyRenderers)
        {
            renderer.enabled = true;
        }
    }

    private void HideTarget()
    {
        foreach (MeshRenderer renderer in targetBodyRenderers)
        {
            renderer.enabled = false;
        }
    }

    private bool ArrivedAtDestination()
    {
        // Fixed-size steps rarely land exactly on the destination, so arrival allows a 0.1-unit
        // tolerance.
        return (CurrentPosition - targetPosition).magnitude < 0.1f;
    }
	
	protected void Update () 
    {
        if (IsMovingTarget && isMoving) 
        {
            if (ArrivedAtDestination()) 
            {
                // With return enabled, the first arrival turns the target back toward its start,
                // and reaching the start stops it. Otherwise the first arrival stops it.
                if (shouldReturnToInitialPosition)
                {
                    if (targetPosition != initialPosition)
                    {
                        targetPosition = initialPosition;
                        moveDirection = targetPosition - CurrentPosition;
                        moveDirection.Normalize();
                        isMoving = true;
                    }
                    else 
                    {
                        StopMoving();
                        return;
                    }
                }
                else
                {
                    StopMoving();
                    return;
                }
            }
            
            // Also runs on the frame the return leg begins.
            Move();
        }
    }

    private void OnWentUp()
    {
        if (TargetWentUp != null)
        {
            TargetWentUp(this);
        }
    }

    private void OnWentDown()
    {
        if (TargetWentDown != null)
        {
            TargetWentDown(this);
        }
    }

    private void SetShouldDetectCollisions(bool shouldDetectCollisions)
    {
        // Rigidbodies are gathered in Awake, so the Deactivate call in Start can already disable
        // their collisions.
        if (_rigidBodies != null && _rigidBodies.Length > 0)
        {
            foreach (Rigidbody rigidBody in _rigidBodies)
            {
                rigidBody.detectCollisions = shouldDetectCollisions;
            }
        }
    }
}

public delegate void TargetWentDownEventHandler(UpDownArcheryTargetController target);
public delegate void TargetWentUpEventHandler(UpDownArcheryTargetController target);
