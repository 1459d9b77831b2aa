using UnityEngine;

namespace Drakkar
{
    /// <summary>
    /// The data half of a scripted object: its cached components, sound, looks and message
    /// parameters. Its StateMachine (on the same GameObject) holds the behaviour; Get_Msg hands a
    /// message to it. Subclasses do their own setup in SC_Awake, which runs at the end of Awake.
    /// </summary>
    public class State_Controller : MonoBehaviour
    {
        public GameObject _gameObject;
        public Transform _transform;
        public Rigidbody _rigidbody;
        public Animation _animation;
        public AudioManager _audioM;
        public SC_Skin _skin;
        public SC_AnimConfig _animConfig;
        /// <summary>The RootMove component beside this one, if the object has one.</summary>
        public RootMove _rootMove;

        /// <summary>Values that travel with a message; the sender fills them before Get_Msg.</summary>
        public SC_Params Params = new SC_Params();

        /// <summary>Who sent the last message (null when none was given).</summary>
        public State_Controller sender;

        /// <summary>Editor aid: draw this object's links in the scene view.</summary>
        public bool Gizmo = true;

        public StateMachine State_Machine { get; internal set; }
        public byte current_state { get; internal set; }
        public byte prev_state { get; internal set; }

        private void Awake()
        {
            _gameObject = gameObject;
            _transform = transform;
            _rigidbody = rigidbody;
            _animation = animation;
            _audioM = new AudioManager(_gameObject, 1);
            _skin = new SC_Skin(_gameObject);
            _animConfig = new SC_AnimConfig(_animation);
            _rootMove = GetComponent<RootMove>();
            Params = new SC_Params();
            State_Machine = GetComponent<StateMachine>();
            SC_Awake();
        }

        protected virtual void SC_Awake()
        {
        }

        /// <summary>Hands msg to the machine: the current state's handler of that name if it has
        /// one, else the machine-wide one; an unknown message is ignored.</summary>
        public void Get_Msg(string msg, State_Controller sender = null)
        {
            this.sender = sender;
            if (State_Machine) State_Machine.Dispatch(msg);
        }

        /// <summary>
        /// The bridge for animation events: a clip event with functionName "Anim_Msg" sends its
        /// stringParameter as a message, after putting its intParameter in Params.P1 (e.g. "Wset"
        /// with the hand index).
        /// </summary>
        public void Anim_Msg(AnimationEvent e)
        {
            Params.P1 = e.intParameter;
            Get_Msg(e.stringParameter, this);
        }

        public void Change_State(byte state)
        {
            if (State_Machine) State_Machine.Change_State(state);
        }

        /// <summary>Starts the machine over, for an object taken again from a pool.</summary>
        public void Reset()
        {
            if (State_Machine) State_Machine.Restart();
        }
    }

    /// <summary>A controller whose machine runs in LateUpdate, after every other object has moved
    /// (the camera's).</summary>
    public class State_Controller_L : State_Controller
    {
    }
}
