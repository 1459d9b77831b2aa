/*
 * Sends each event's message to its own State_Controller when the running clock reaches that
 * event's time, then loops the schedule.
 */
using Drakkar;
using System;
using UnityEngine;

[Serializable]
public class HazardEvent
{
    public float time;
    public String message;
}

public class Hazard_Activator : MonoBehaviour
{
    public float TimeOffset;
    public HazardEvent[] Events;

    private int evento;
    private int maxeventi;
    private State_Controller sc;
    private float time;

    private void Start()
    {
        time = TimeOffset;
        evento = 0;
        maxeventi = Events.Length;
        sc = GetComponent<State_Controller>();
    }

    private void Update()
    {
        // At most one event fires per frame. Example: TimeOffset 2 with events at 1 and 3 fires
        // the first event at once and the second at 3; after the wrap, later loops restart the
        // clock at 0.
        if (time >= Events[evento].time)
        {
            sc.Get_Msg(Events[evento].message, sc);
            evento++;
        }
        if (evento >= maxeventi)
        {
            evento = 0;
            time = 0;
        }
        else time += DrakkarTime.DeltaTime();
    }
}
