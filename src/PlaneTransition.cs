using UnityEngine;

/// <summary>
/// Marks a trigger at a plane edge, where a cycle turns up onto the next plane.
/// </summary>
public class PlaneTransition : MonoBehaviour
{
}
