using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// Steers its object toward a target in a straight line. While Navigation is on, each frame it
    /// gives the heading to the target (NavigationDir, yaw in degrees; its owner does the moving) and
    /// ends the chase by telling its controller (on its object or above): "att" once the target is
    /// within StopAtDistance, "lost" once the target is gone or more than LostTargetHeight above it.
    /// </summary>
    public class DrakkarNav : MonoBehaviour
    {
        public float StopAtDistance = 2f;
        public float LostTargetHeight = 2f;
        public bool Navigation;
        public float NavigationDir;

        private Transform target;

        /// <summary>Starts the chase; the checks begin with the next frame.</summary>
        public void StartNavigation(Transform target)
        {
            this.target = target;
            Navigation = true;
            Heading();
        }

        private void Update()
        {
            if (!Navigation) return;
            if (!target || !target.gameObject.activeInHierarchy || target.position.y - transform.position.y > LostTargetHeight)
            {
                Stop("lost");
            }
            else if ((target.position - transform.position).sqrMagnitude <= StopAtDistance * StopAtDistance)
            {
                Stop("att");
            }
            else Heading();
        }

        private void Heading()
        {
            Vector3 to = target.position - transform.position;
            NavigationDir = Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg;
        }

        private void Stop(string msg)
        {
            Navigation = false;
            for (Transform t = transform; t; t = t.parent)
            {
                State_Controller sc = t.GetComponent<State_Controller>();
                if (!sc) continue;
                sc.Get_Msg(msg);
                return;
            }
        }
    }
}
