using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// A trigger that reacts to the hero: its trigger enter and exit call TriggerEnter and TriggerExit
    /// only for a collider on the live player's layer ("Player", 9); the dead hero (layer 24) and
    /// anything else pass unnoticed. TriggerAwake runs at Awake, before OnEnable.
    /// </summary>
    public class DrakkarTrigger : MonoBehaviour
    {
        public virtual void TriggerAwake()
        {
        }

        public virtual void TriggerEnter(Collider other)
        {
        }

        public virtual void TriggerExit(Collider other)
        {
        }

        /// <summary>Whatever a trigger draws beside its own gizmo.</summary>
        public virtual void OtherGizmos()
        {
        }

        public virtual void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, 0.5f);
            OtherGizmos();
        }

        protected void Awake()
        {
            TriggerAwake();
        }

        protected void OnTriggerEnter(Collider other)
        {
            if (IsHero(other)) TriggerEnter(other);
        }

        protected void OnTriggerExit(Collider other)
        {
            if (IsHero(other)) TriggerExit(other);
        }

        private static bool IsHero(Collider other)
        {
            return other.gameObject.layer == LayerMask.NameToLayer("Player");
        }
    }
}
