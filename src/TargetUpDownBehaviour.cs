/*
 * Rotates a target about its local x axis between a down angle and an up angle, using down, up and
 * rotating states that share this behaviour's fields. RotateToUpPosition or RotateToDownPosition
 * stores a one-shot callback, sets the target angle and enters the rotating state. Each frame that
 * state turns the transform toward the target; once the target is reached or passed, it switches
 * to the matching resting state. That state snaps the tracked angle, not the transform, to the
 * exact end value, then fires and clears the callback. No state exists until a rotate method is
 * called, so IsUp and IsDown both return false before that.
 */
using UnityEngine;
using System;

public class TargetUpDownBehaviour : MonoBehaviour {
	private State currentState;
	private DownState downState;
	private UpState upState;
	private RotatingState rotatingState;

	private Action ReachedDownPosition;
	private Action ReachedUpPosition;

	#region Configuration
	public float rotationSpeed;
	public float downTargetRotation;
	public float upTargetRotation = 90;
	#endregion
	
	#region Computed
	private float rotationDirection;
	private float currentRotation;	
	private float targetRotation;
	#endregion
	
	public void Awake () {
		downState = new DownState(this);
		upState = new UpState(this);
		rotatingState = new RotatingState(this);
	}
	
	public void Start () {
		// The tracked angle starts at the down angle whatever the transform's actual rotation is.
		// All later turning is measured from this value.
		currentRotation = downTargetRotation;
	}
	
	public void Update () {
		if (currentState != null) {
			currentState.Update();
		}
	}
	
	public bool IsUp () {
		return currentState is UpState;
	}
	
	public bool IsDown () {
		return currentState is DownState;
	}
			
	/// <summary>
	/// Assigning here replaces any pending down callback that has not fired yet.
	/// </summary>
	public void RotateToDownPosition (Action reachedDownPosition) {
		ReachedDownPosition = reachedDownPosition;
		targetRotation = downTargetRotation;
		GoToRotatingState();
	}
	
	public void RotateToUpPosition(Action reachedUpPosition) {
		ReachedUpPosition = reachedUpPosition;
		targetRotation = upTargetRotation;
		GoToRotatingState();
	}
	
	private void GoToDownState () {
		if (currentState != null) {
			currentState.Exit();	
		}
		currentState = downState;
		downState.Enter();	
	}
	
	private void GoToUpState () {
		if (currentState != null) {
			currentState.Exit();	
		}
		currentState = upState;
		upState.Enter();	
	}
	
	private void GoToRotatingState () {
		if (currentState != null) {
			currentState.Exit();	
		}
		currentState = rotatingState;
		rotatingState.Enter();	
	}
	
	/// <summary>
	/// Before any rotation the direction is zero, and this returns false. Overshoot counts as
	/// reached: rotating up toward 90 from 87 with a 5-degree step lands on 92 and returns true.
	/// </summary>
	public bool HasReachedTargetRotation () {
		if (rotationDirection > 0) {
			return currentRotation >= targetRotation;
		} else if (rotationDirection < 0) { 
			return currentRotation <= targetRotation;
		}
		return false;
	}
	
	public bool IsRotatingUp () {
		return targetRotation == upTargetRotation;
	}
	
	public bool IsRotatingDown () {
		return targetRotation == downTargetRotation;
	}
	
	private abstract class State {
		protected TargetUpDownBehaviour instance;
		public State (TargetUpDownBehaviour instance) {
			this.instance = instance;
		}
		
		public virtual void Enter () {}
		public virtual void Update () {}
		public virtual void Exit () {}
	}
	
	private class DownState : State {
		public DownState (TargetUpDownBehaviour instance) : base (instance) {}
		public override void Enter () {
			// Presetting the target to the opposite end means IsRotatingUp reads true while the
			// target rests down.
			instance.targetRotation = instance.upTargetRotation;
			instance.currentRotation = instance.downTargetRotation;
			if (instance.ReachedDownPosition != null) {
				// The callback runs before the field is cleared, so a callback that requests
				// another down rotation has its new callback cleared as well.
				instance.ReachedDownPosition();
				instance.ReachedDownPosition = null;
			}
		}
		public override void Exit () {}
	}
	
	private class UpState : State {
		public UpState (TargetUpDownBehaviour instance) : base (instance) {}
		public override void Enter () {
			instance.targetRotation = instance.downTargetRotation;
			instance.currentRotation = instance.upTargetRotation;
			if (instance.ReachedUpPosition != null) {
				instance.ReachedUpPosition();
				instance.ReachedUpPosition = null;
			}
		}
		public override void Exit () {}
	}
	
	private class RotatingState : State {
		public RotatingState (TargetUpDownBehaviour instance) : base (instance) {}
		public override void Enter () {
			// Direction is fixed on entry: going from 0 toward 90 gives +1. Equal angles give -1,
			// which then counts as reached at once.
			instance.rotationDirection = instance.currentRotation < instance.targetRotation ? 1 : -1;
		}
		
		public override void Update () {
			if (instance.HasReachedTargetRotation()) {			
				// Up is checked first, so if the up and down angles are equal the target always
				// settles in the up state.
				if (instance.IsRotatingUp()) {
					instance.GoToUpState();
				} else if (instance.IsRotatingDown()) {
					instance.GoToDownState();
				}
			} else {
				// Degrees per second times frame time: at speed 45 and 0.02 s the target turns 0.9
				// degrees, added both to the transform and to the tracked angle.
				float rotationThisFrame = instance.rotationDirection * instance.rotationSpeed * Time.deltaTime;
				instance.gameObject.transform.Rotate(new Vector3(rotationThisFrame, 0f, 0f));
				instance.currentRotation += rotationThisFrame;
			}
		}
	};
}
