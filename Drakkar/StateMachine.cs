using System.Collections.Generic;
using UnityEngine;

namespace Drakkar
{
    /// <summary>Events of the whole machine: FIRST_BOOT once before any state is entered,
    /// EXTERNAL_UPDATE every frame whatever the state.</summary>
    public enum SM_MACHINE_EVENT
    {
        FIRST_BOOT,
        EXTERNAL_UPDATE,
    }

    /// <summary>Events of one state.</summary>
    public enum SM_STATE_EVENT
    {
        ENTER,
        UPDATE,
        EXIT,
        TIMER,
    }

    /// <summary>
    /// A state machine beside its State_Controller on the same GameObject. The subclass calls
    /// Init_StateMachine from its Awake; Setup_States then fills the tables. The machine boots at its
    /// Start (or at the first change or message, if one comes sooner): FIRST_BOOT runs, then the
    /// initial state is entered unless FIRST_BOOT already entered one. Each frame (LateUpdate for a
    /// State_Controller_L) runs EXTERNAL_UPDATE, the current state's UPDATE, then the timer.
    /// Changes are synchronous: EXIT, switch, ENTER. Any state change cancels the pending timer.
    /// </summary>
    public abstract class StateMachine : MonoBehaviour
    {
        public delegate void Caller();

        private State_Controller owner;
        private byte initial, editing;
        private Caller[] machineEvents;
        private Caller[,] stateEvents;
        private Dictionary<string, Caller> msgs;
        private Dictionary<string, Caller>[] stateMsgs;
        private bool booted, booting, entered;

        // The one pending timer: seconds left, what it does (null fires the state's TIMER), and
        // the frame it was set in (it starts counting on the next frame).
        private bool timerOn;
        private float timerLeft;
        private Caller timerCall;
        private int timerFrame;

        protected abstract void Setup_States();

        internal void Build(State_Controller controller, byte count, byte initialState)
        {
            owner = controller;
            initial = initialState;
            editing = 0;
            machineEvents = new Caller[2];
            stateEvents = new Caller[count, 4];
            msgs = new Dictionary<string, Caller>();
            stateMsgs = new Dictionary<string, Caller>[count];
            for (int i = 0; i < count; i++) stateMsgs[i] = new Dictionary<string, Caller>();
            booted = booting = entered = timerOn = false;
            if (owner != null) owner.State_Machine = this;
            Setup_States();
        }

        protected void Set_Event(SM_MACHINE_EVENT e, Caller call)
        {
            machineEvents[(int)e] = call;
        }

        /// <summary>Selects the state that the following Set_State_Event / Register_State_Msg fill.</summary>
        protected void Edit_State(byte state)
        {
            editing = state;
        }

        protected void Set_State_Event(SM_STATE_EVENT e, Caller call)
        {
            stateEvents[editing, (int)e] = call;
        }

        /// <summary>A message handled in every state.</summary>
        protected void Register_Msg(string msg, Caller call)
        {
            msgs[msg] = call;
        }

        /// <summary>A message handled only in the edited state; it wins over Register_Msg.</summary>
        protected void Register_State_Msg(string msg, Caller call)
        {
            stateMsgs[editing][msg] = call;
        }

        /// <summary>Goes to state; nothing happens if it is already the current state.</summary>
        public void Change_State(byte state)
        {
            if (!Ready() || (entered && state == owner.current_state)) return;
            Switch(state);
        }

        /// <summary>Goes to state even if it is the current one (EXIT and ENTER run again).</summary>
        public void Force_Change_State(byte state)
        {
            if (Ready()) Switch(state);
        }

        /// <summary>Fires the current state's TIMER once after seconds of scaled time.</summary>
        protected void Set_Timer(float seconds)
        {
            Set_Timer(seconds, null);
        }

        protected void Set_Timer(float seconds, Caller call)
        {
            timerOn = true;
            timerLeft = seconds;
            timerCall = call;
            timerFrame = Time.frameCount;
        }

        protected void Set_Timer_ChangeState(float seconds, byte state)
        {
            Set_Timer(seconds, () => Change_State(state));
        }

        internal void Dispatch(string msg)
        {
            if (!Ready()) return;
            Caller call;
            if (entered && stateMsgs[owner.current_state].TryGetValue(msg, out call) || msgs.TryGetValue(msg, out call))
            {
                call();
            }
        }

        /// <summary>Starts over: no current state, so the next frame (or change, or message) enters
        /// the initial state afresh, which cancels the pending timer; the old state's EXIT does not
        /// run and FIRST_BOOT does not run again.</summary>
        internal void Restart()
        {
            entered = false;
        }

        // True once the tables are built. Boots the machine if it has not booted yet (FIRST_BOOT,
        // whose changes take effect at once) and enters the initial state if none is entered.
        private bool Ready()
        {
            if (machineEvents == null || owner == null) return false;
            if (!booted)
            {
                booted = booting = true;
                Fire(machineEvents[(int)SM_MACHINE_EVENT.FIRST_BOOT]);
                booting = false;
            }
            if (!entered && !booting) Switch(initial);
            return true;
        }

        private void Switch(byte state)
        {
            if (entered) Fire(stateEvents[owner.current_state, (int)SM_STATE_EVENT.EXIT]);
            timerOn = false;
            owner.prev_state = entered ? owner.current_state : state;
            owner.current_state = state;
            entered = true;
            Fire(stateEvents[state, (int)SM_STATE_EVENT.ENTER]);
        }

        private static void Fire(Caller call)
        {
            if (call != null) call();
        }

        private void Start()
        {
            Ready();
        }

        private void Update()
        {
            if (!(owner is State_Controller_L)) Tick();
        }

        private void LateUpdate()
        {
            if (owner is State_Controller_L) Tick();
        }

        private void Tick()
        {
            if (!Ready()) return;
            byte state = owner.current_state;
            Fire(machineEvents[(int)SM_MACHINE_EVENT.EXTERNAL_UPDATE]);
            // A state entered by the every-frame handler gets its first update next frame.
            if (owner.current_state == state) Fire(stateEvents[state, (int)SM_STATE_EVENT.UPDATE]);
            if (!timerOn || timerFrame == Time.frameCount) return;
            timerLeft -= Time.deltaTime;
            // A little slack so that a sum of frame steps equal to the delay counts as reached.
            if (timerLeft > 1e-4f) return;
            timerOn = false;
            Fire(timerCall ?? stateEvents[owner.current_state, (int)SM_STATE_EVENT.TIMER]);
        }
    }

    /// <summary>The machine for controller type T; sc is the controller on the same GameObject.</summary>
    public abstract class StateMachine<T> : StateMachine where T : State_Controller
    {
        public T sc;

        /// <summary>Called from the subclass's Awake: count states (the last index + 1) starting at initial.</summary>
        protected void Init_StateMachine(byte count, byte initialState)
        {
            sc = GetComponent<T>();
            Build(sc, count, initialState);
        }
    }
}
