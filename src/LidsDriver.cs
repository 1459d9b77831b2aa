using UnityEngine;

/// <summary>
/// The hero's eyelids driver (Charlie_SC.lidsDriver); nothing in the game calls on it yet.
/// </summary>
public class LidsDriver : MonoBehaviour
{
}
