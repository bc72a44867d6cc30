// Stand-in for PlayMaker's PlayMakerFSM component and its event proxy components (not PlayMaker): runs an Fsm on a GameObject.
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Runs its Fsm: starts it at Start (or the first Update after states were added), updates the active
/// state's actions each frame, stops it (OnExit of the active state) when disabled or destroyed; it
/// starts again from its start state when enabled again.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
    [SerializeField] Fsm fsm = new Fsm();

    public Fsm Fsm
    {
        get
        {
            if (fsm == null) fsm = new Fsm();
            fsm.Attach(this);
            return fsm;
        }
    }

    public FsmVariables FsmVariables { get { return Fsm.Variables; } }

    public string FsmName { get { return Fsm.Name; } set { Fsm.Name = value; } }

    public string ActiveStateName { get { return Fsm.ActiveStateName; } }

    /// <summary>Replaces the Fsm (e.g. one read back with JsonUtility); it starts on the next Start/Update.</summary>
    public void SetFsm(Fsm newFsm)
    {
        if (fsm != null && fsm != newFsm) fsm.Stop();
        fsm = newFsm ?? new Fsm();
        fsm.Attach(this);
    }

    public void SetState(string stateName)
    {
        Fsm.SetState(stateName);
    }

    public void SendEvent(string eventName)
    {
        Fsm.Event(eventName);
    }

    void Awake()
    {
        Fsm.Attach(this);
    }

    void Start()
    {
        Fsm.Start();
    }

    void Update()
    {
        Fsm f = Fsm;
        if (!f.Started) f.Start();
        else f.Update();
    }

    void LateUpdate()
    {
        Fsm.LateUpdate();
    }

    void OnDisable()
    {
        if (fsm != null) fsm.Stop();
    }

    internal override string StandInDescribe()
    {
        var variables = new System.Collections.Generic.List<string>();
        foreach (NamedVariable v in Fsm.Variables.All()) variables.Add(v.Name + "=" + v);
        return "fsm " + Fsm.Name + ": " + (Fsm.Started ? Fsm.ActiveStateName : "(stopped)") + (variables.Count == 0 ? "" : " {" + string.Join(", ", variables) + "}");
    }
}

/// <summary>Helper of the proxies: sends an event to every PlayMakerFSM on the object.</summary>
internal static class PlayMakerProxy
{
    internal static void Send(GameObject go, string eventName)
    {
        foreach (PlayMakerFSM f in go.GetComponents<PlayMakerFSM>())
            if (f.enabled) f.SendEvent(eventName);
    }
}

/// <summary>Forwards FixedUpdate to FSMs; the stand-in engine has no fixed step, so it does nothing.</summary>
public class PlayMakerFixedUpdate : MonoBehaviour
{
}

public class PlayMakerCollisionEnter2D : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D collision) { PlayMakerProxy.Send(gameObject, "COLLISION ENTER 2D"); }
}

public class PlayMakerCollisionExit2D : MonoBehaviour
{
    void OnCollisionExit2D(Collision2D collision) { PlayMakerProxy.Send(gameObject, "COLLISION EXIT 2D"); }
}

public class PlayMakerCollisionStay2D : MonoBehaviour
{
    void OnCollisionStay2D(Collision2D collision) { PlayMakerProxy.Send(gameObject, "COLLISION STAY 2D"); }
}

public class PlayMakerTriggerEnter2D : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other) { PlayMakerProxy.Send(gameObject, "TRIGGER ENTER 2D"); }
}

public class PlayMakerTriggerExit2D : MonoBehaviour
{
    void OnTriggerExit2D(Collider2D other) { PlayMakerProxy.Send(gameObject, "TRIGGER EXIT 2D"); }
}

public class PlayMakerTriggerStay2D : MonoBehaviour
{
    void OnTriggerStay2D(Collider2D other) { PlayMakerProxy.Send(gameObject, "TRIGGER STAY 2D"); }
}

/// <summary>Joint breaking is not simulated by the stand-in engine, so this proxy never fires.</summary>
public class PlayMakerJointBreak2D : MonoBehaviour
{
}

/// <summary>Particle collisions are not simulated by the stand-in engine, so this proxy never fires.</summary>
public class PlayMakerParticleCollision : MonoBehaviour
{
}
