/*
 * Empty HitReceiver subtype that ArcheryObstacleTargetController leaves unbound.
 */
using UnityEngine;

public class ArcheryTargetHitReceiver : HitReceiver
{

}
