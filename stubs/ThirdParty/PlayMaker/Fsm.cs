// Stand-in for PlayMaker's (HutongGames.PlayMaker) Fsm, FsmState and FsmStateAction (not PlayMaker): a finite state machine built in code and run by PlayMakerFSM.
//
// Building (plain code API of this stand-in):
//   var fsm = go.AddComponent<PlayMakerFSM>().Fsm;
//   fsm.Variables.Add(new FsmBool("open"));
//   fsm.AddState("Closed", new SomeAction { flag = new FsmBool("open") });   // the first state added is the start state
//   fsm.AddState("Open", ...);
//   fsm.AddTransition("Closed", "OnPointerDown", "Open");
//   fsm.AddTransition("Open", Fsm.FinishedEvent, "Closed");
//   fsm.AddGlobalTransition("Reset", "Closed");                                // from any state
// Running: the Fsm starts at the PlayMakerFSM's Start (or first Update) and enters the start state. On
// entry each action gets Awake (once in its life) and OnEnter; while the state is active, actions not yet
// finished get OnUpdate / OnLateUpdate each frame. An event follows the transition table (state, event) ->
// state (then the global transitions); leaving a state calls OnExit on its actions. When every action of
// the active state has called Finish(), the FINISHED event is sent.
// Serialized state (JsonUtility and Instantiate): name, start state, active state name, states with their
// transitions and action data (FsmActionData), variables. Live action objects are rebuilt from the action
// data when an Fsm comes from JSON or a clone.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class Fsm
    {
        public const string FinishedEvent = "FINISHED";
        const int MaxStateEntriesPerFrame = 1000;

        [SerializeField] string name = "FSM";
        [SerializeField] string startState = "";
        [SerializeField] string activeStateName = "";
        [SerializeField] List<FsmState> states = new List<FsmState>();
        [SerializeField] List<FsmTransition> globalTransitions = new List<FsmTransition>();
        [SerializeField] FsmVariables variables = new FsmVariables();

        [NonSerialized] PlayMakerFSM owner;
        [NonSerialized] FsmState activeState;
        [NonSerialized] bool started;
        [NonSerialized] bool exiting;
        [NonSerialized] bool recorded;
        [NonSerialized] string pendingState;
        [NonSerialized] int entriesFrame = -1;
        [NonSerialized] int entriesCount;

        public string Name { get { return name ?? ""; } set { name = value ?? ""; } }

        public FsmVariables Variables
        {
            get { return variables ?? (variables = new FsmVariables()); }
            set { variables = value ?? new FsmVariables(); }
        }

        /// <summary>The active state's name (kept while the Fsm is stopped; "" before it first runs).</summary>
        public string ActiveStateName { get { return activeStateName ?? ""; } }

        public FsmState ActiveState { get { return activeState; } }

        /// <summary>The state entered when the Fsm starts (default: the first state added).</summary>
        public string StartState { get { return startState ?? ""; } set { startState = value ?? ""; } }

        public FsmState[] States { get { return StateList.ToArray(); } }

        public PlayMakerFSM Owner { get { return owner; } }

        public GameObject GameObject { get { return owner == null ? null : owner.gameObject; } }

        public bool Started { get { return started; } }

        List<FsmState> StateList { get { return states ?? (states = new List<FsmState>()); } }
        List<FsmTransition> GlobalList { get { return globalTransitions ?? (globalTransitions = new List<FsmTransition>()); } }

        // ---- building ----

        public FsmState AddState(string stateName, params FsmStateAction[] actions)
        {
            if (GetState(stateName) != null) throw new ArgumentException("State already exists: " + stateName);
            var state = new FsmState(stateName);
            StateList.Add(state);
            if (string.IsNullOrEmpty(startState)) startState = stateName;
            foreach (FsmStateAction a in actions ?? new FsmStateAction[0]) state.AddAction(a, this);
            return state;
        }

        public void AddTransition(string fromState, string eventName, string toState)
        {
            FsmState from = GetState(fromState);
            if (from == null) throw new ArgumentException("No state " + fromState);
            from.AddTransition(eventName, toState);
        }

        public void AddGlobalTransition(string eventName, string toState)
        {
            GlobalList.RemoveAll(t => t.eventName == eventName);
            GlobalList.Add(new FsmTransition(eventName, toState));
        }

        public FsmState GetState(string stateName)
        {
            if (string.IsNullOrEmpty(stateName)) return null;
            foreach (FsmState s in StateList)
                if (s != null && s.Name == stateName) return s;
            return null;
        }

        // ---- used by actions and callers ----

        public void Event(FsmEvent fsmEvent)
        {
            if (fsmEvent != null) Event(fsmEvent.Name);
        }

        /// <summary>Sends an event: moves along the active state's transition (or a global one) if there is one.</summary>
        public void Event(string eventName)
        {
            if (!started || exiting || string.IsNullOrEmpty(eventName)) return;
            string to = activeState == null ? null : activeState.TargetOf(eventName);
            if (to == null)
            {
                foreach (FsmTransition t in GlobalList)
                    if (t.eventName == eventName) { to = t.toState; break; }
            }
            if (to == null) return;
            FsmState next = GetState(to);
            if (next == null)
            {
                Debug.LogWarning("PlayMaker stand-in: " + Name + ": no state " + to + " for event " + eventName);
                return;
            }
            SwitchTo(next);
        }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner) return GameObject;
            return ownerDefault.GameObject == null ? null : ownerDefault.GameObject.Value;
        }

        /// <summary>Goes to the named state now; before the Fsm runs, it becomes the state it starts in.</summary>
        public void SetState(string stateName)
        {
            if (!started)
            {
                if (!string.IsNullOrEmpty(stateName))
                {
                    pendingState = stateName;
                    activeStateName = stateName;
                }
                return;
            }
            FsmState next = GetState(stateName);
            if (next == null)
            {
                Debug.LogWarning("PlayMaker stand-in: " + Name + ": no state " + stateName);
                return;
            }
            SwitchTo(next);
        }

        // ---- run by PlayMakerFSM ----

        internal void Attach(PlayMakerFSM component)
        {
            owner = component;
        }

        internal void Start()
        {
            if (started || owner == null) return;
            foreach (FsmState s in StateList) s.EnsureActions(this);
            if (!recorded)
            {
                foreach (FsmState s in StateList) s.Record();
                recorded = true;
            }
            foreach (FsmState s in StateList)
                foreach (FsmStateAction a in s.LiveActions) ActionFields.Bind(a, this);

            FsmState first = GetState(pendingState) ?? GetState(startState) ?? (StateList.Count > 0 ? StateList[0] : null);
            if (first == null) return; // nothing built yet: tried again next frame
            pendingState = null;
            started = true;
            EnterState(first);
        }

        internal void Stop()
        {
            if (!started) return;
            FsmState s = activeState;
            if (s != null) ExitState(s);
            activeState = null;
            started = false;
        }

        internal void Update()
        {
            FsmState s = activeState;
            if (!started || s == null) return;
            foreach (FsmStateAction a in s.LiveActions.ToArray())
            {
                if (a.Finished) continue;
                Run(a, a.OnUpdate);
                if (activeState != s || !started) return;
            }
            CheckFinished(s);
        }

        internal void LateUpdate()
        {
            FsmState s = activeState;
            if (!started || s == null) return;
            foreach (FsmStateAction a in s.LiveActions.ToArray())
            {
                if (a.Finished) continue;
                Run(a, a.OnLateUpdate);
                if (activeState != s || !started) return;
            }
            CheckFinished(s);
        }

        void SwitchTo(FsmState next)
        {
            FsmState current = activeState;
            if (current != null) ExitState(current);
            if (started) EnterState(next);
        }

        void EnterState(FsmState s)
        {
            if (entriesFrame != Host.Frame)
            {
                entriesFrame = Host.Frame;
                entriesCount = 0;
            }
            if (++entriesCount > MaxStateEntriesPerFrame)
            {
                Debug.LogError("PlayMaker stand-in: " + Name + " entered states more than " + MaxStateEntriesPerFrame + " times in one frame (loop?); stopped at " + s.Name);
                Stop();
                return;
            }

            activeState = s;
            activeStateName = s.Name;
            FsmStateAction[] actions = s.LiveActions.ToArray();
            foreach (FsmStateAction a in actions) a.Finished = false;
            foreach (FsmStateAction a in actions)
            {
                if (!a.Awoken)
                {
                    a.Awoken = true;
                    Run(a, a.Awake);
                    if (activeState != s || !started) return;
                }
                Run(a, a.OnEnter);
                if (activeState != s || !started) return;
            }
            CheckFinished(s);
        }

        void ExitState(FsmState s)
        {
            exiting = true;
            try
            {
                foreach (FsmStateAction a in s.LiveActions.ToArray()) Run(a, a.OnExit);
            }
            finally
            {
                exiting = false;
            }
            if (activeState == s) activeState = null;
        }

        void CheckFinished(FsmState s)
        {
            if (activeState != s || !started) return;
            foreach (FsmStateAction a in s.LiveActions)
                if (!a.Finished) return;
            Event(FinishedEvent);
        }

        void Run(FsmStateAction action, Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Debug.LogError("PlayMaker stand-in: " + Name + " / " + (action.State == null ? "" : action.State.Name) + " / " + action.GetType().Name + ": " + e);
            }
        }
    }

    [Serializable]
    public class FsmTransition
    {
        public string eventName = "";
        public string toState = "";

        public FsmTransition() { }

        public FsmTransition(string eventName, string toState)
        {
            this.eventName = eventName ?? "";
            this.toState = toState ?? "";
        }

        public string EventName { get { return eventName; } }
        public string ToState { get { return toState; } }
    }

    [Serializable]
    public class FsmState
    {
        [SerializeField] string name = "";
        [SerializeField] List<FsmTransition> transitions = new List<FsmTransition>();
        [SerializeField] List<FsmActionData> actionData = new List<FsmActionData>();

        [NonSerialized] List<FsmStateAction> actions;

        public FsmState() { }
        public FsmState(string name) { this.name = name ?? ""; }

        public string Name { get { return name ?? ""; } }

        public FsmStateAction[] Actions { get { return LiveActions.ToArray(); } }

        public FsmTransition[] Transitions { get { return TransitionList.ToArray(); } }

        internal List<FsmStateAction> LiveActions { get { return actions ?? (actions = new List<FsmStateAction>()); } }

        List<FsmTransition> TransitionList { get { return transitions ?? (transitions = new List<FsmTransition>()); } }
        List<FsmActionData> DataList { get { return actionData ?? (actionData = new List<FsmActionData>()); } }

        internal void AddAction(FsmStateAction action, Fsm fsm)
        {
            if (action == null) return;
            if (actions == null) EnsureActions(fsm);
            action.Fsm = fsm;
            action.State = this;
            LiveActions.Add(action);
            DataList.Add(ActionFields.Save(action));
        }

        internal void AddTransition(string eventName, string toState)
        {
            TransitionList.RemoveAll(t => t.eventName == eventName);
            TransitionList.Add(new FsmTransition(eventName, toState));
        }

        internal string TargetOf(string eventName)
        {
            foreach (FsmTransition t in TransitionList)
                if (t.eventName == eventName) return t.toState;
            return null;
        }

        /// <summary>Rebuilds the live actions from the action data when they are missing or belong to another Fsm (a copy).</summary>
        internal void EnsureActions(Fsm fsm)
        {
            bool rebuild = actions == null;
            if (!rebuild)
            {
                foreach (FsmStateAction a in actions)
                    if (a == null || (a.Fsm != null && a.Fsm != fsm)) { rebuild = true; break; }
            }
            if (rebuild)
            {
                actions = new List<FsmStateAction>();
                foreach (FsmActionData d in DataList)
                {
                    FsmStateAction a = ActionFields.Load(d);
                    if (a != null) actions.Add(a);
                }
            }
            foreach (FsmStateAction a in actions)
            {
                a.Fsm = fsm;
                a.State = this;
            }
        }

        /// <summary>Saves the live actions' fields as action data.</summary>
        internal void Record()
        {
            var data = new List<FsmActionData>();
            foreach (FsmStateAction a in LiveActions) data.Add(ActionFields.Save(a));
            actionData = data;
        }
    }

    /// <summary>Base of every action: overrides what it needs; Finish() marks it done for this state entry.</summary>
    public abstract class FsmStateAction
    {
        [NonSerialized] Fsm fsm;
        [NonSerialized] FsmState state;
        [NonSerialized] bool finished;
        [NonSerialized] bool awoken;

        public Fsm Fsm { get { return fsm; } internal set { fsm = value; } }

        public FsmState State { get { return state; } internal set { state = value; } }

        public GameObject Owner { get { return fsm == null ? null : fsm.GameObject; } }

        public bool Finished { get { return finished; } internal set { finished = value; } }

        internal bool Awoken { get { return awoken; } set { awoken = value; } }

        public virtual void Reset() { }
        public virtual void Awake() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnExit() { }

        /// <summary>An editor-time check; null when there is nothing to report.</summary>
        public virtual string ErrorCheck() { return null; }

        public void Finish()
        {
            finished = true;
        }

        public void LogWarning(string text)
        {
            Debug.LogWarning(Prefix() + text);
        }

        public void LogError(string text)
        {
            Debug.LogError(Prefix() + text);
        }

        string Prefix()
        {
            return (fsm == null ? "" : fsm.Name + " : ") + (state == null ? "" : state.Name + " : ") + GetType().Name + " : ";
        }
    }
}
