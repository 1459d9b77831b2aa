/*
 * A short-lived damage trigger. Each enable after the first turns the collider on, schedules it
 * off after LifeTime seconds and, if CallSequencer is set, plays that sequence. While the collider
 * is on, any entering object with a State_Controller receives a hit. Objects on the Player layer
 * are skipped unless HarmPlayer is set.
 */
using UnityEngine;
using Drakkar;

public class Impact : MonoBehaviour
{
    public float LifeTime = 0.05f;
    public Damage damage;
    public string CallSequencer;
    public bool Gizmo = true;
    public bool HarmPlayer;
    private GameObject lastGameObjectHit;
    private State_Controller hit_sc;
    private State_Controller temp_sc;
    private Transform _transform;
    private Collider _collider;
    private int playerLayer;
    private bool firstboot;

    #region Editor
    private void OnDrawGizmos()
    {
        if (this.Gizmo)
        {
            Gizmos.color = new Color(1F, 0F, 0F, .5F);
            Gizmos.DrawSphere(this.transform.position, this.GetComponent<SphereCollider>().radius);
        }
    }
    #endregion
    #region MonoBehaviour functions
    private void Awake()
    {
		this._transform = this.transform;
		this._collider = this.collider;
        playerLayer = LayerMask.NameToLayer("Player");
    }
    private void OnTriggerEnter(Collider c)
    {
        lastGameObjectHit = c.gameObject;

        if (lastGameObjectHit.layer == playerLayer && !HarmPlayer)
        {
            return;
        }

        if (temp_sc = lastGameObjectHit.GetComponent<State_Controller>())
        {
            // O3 points at this impact only for the duration of SendHit and is cleared right
            // after, so it never outlives the hit.
            temp_sc.Params.O3 = this;
            damage.SendHit(temp_sc, null, this._transform);
            temp_sc.Params.O3 = null;
        }
    }
    private void OnEnable()
    {
        // The first OnEnable only sets the flag and returns, so the collider is not armed then.
        if (!firstboot)
        {
            firstboot = true;
            return;
        }
		this.collider.enabled = true;
        Drakkar.Tweener.DelayCall(this, delegate(float t) { _collider.enabled = false; }, LifeTime);
        if (CallSequencer != string.Empty)
            Sequencer.Sequences[CallSequencer].Play();
    }
    #endregion
}
