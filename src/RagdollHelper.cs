using UnityEngine;

/// <summary>
/// Sits on a ragdoll prefab: the body that takes the death impulse, and the cached object the
/// camera follows.
/// </summary>
public class RagdollHelper : MonoBehaviour
{
    public Rigidbody impact;

    internal GameObject _gameObject;
    internal Transform _transform;

    void Awake()
    {
        _gameObject = gameObject;
        _transform = transform;
    }
}
