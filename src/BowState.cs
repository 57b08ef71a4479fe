/// <summary>
/// Phases of the bow; the HUD shows its crosshair only while Drawing or Aiming.
/// </summary>
public enum BowState 
{
    Idle,
    ToPosition,
    FromPosition,
    Drawing,
    Aiming,
    Releasing,
    Reloading,
    ZoomingIn, 
    ZoomingOut,
}
