/*
 * Draws an editor icon at its position and disables itself on Awake, so it does no runtime work.
 */
using UnityEngine;

public class SH9Pivot : MonoBehaviour
{
    private Transform        _transform;
    #region Monobehaviour functions
    private void Awake()
    {
        base.enabled = false;
    }
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(this.transform.position, "SH9Pivot");
    }
    #endregion
}
