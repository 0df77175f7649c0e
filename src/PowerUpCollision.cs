using UnityEngine;

/// <summary>
/// Marks a collider that never crashes a cycle and is no solid ground.
/// </summary>
public class PowerUpCollision : MonoBehaviour
{
}
