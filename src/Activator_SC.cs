using UnityEngine;
using Drakkar;

/// <summary>
/// A gear slot or a lever (Activator_SM). With the hero inside its trigger the gear balloon shows;
/// using it spends the key (a gear slot needs one, a lever does not), plays its cinematic and then
/// sends "on" to its targets. Guards told "act" at boot lock it until each has died and sent "free".
/// </summary>
public class Activator_SC : State_Controller
{
    public bool NeedsKey = true;
    [AnimSelector]
    public string UseAnim = string.Empty;
    public State_Controller[] Targets = new State_Controller[0];
    public State_Controller[] Guards = new State_Controller[0];

    internal bool InCinematic;
    internal int guards;

    internal bool HasKey
    {
        get { return !NeedsKey || Charlie_SC.instance.CurrentKey != string.Empty; }
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.layer == 9) Get_Msg("in", this);
    }

    void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.layer == 9) Get_Msg("out", this);
    }
}
