/*
 * Sends Message to its own State_Controller once every object in CheckList is inactive, then
 * disables itself so the message goes out only once.
 */
using UnityEngine;
using Drakkar;

public class CheckDeadActivation : MonoBehaviour
{
	public string Message = "on";
	public GameObject[] CheckList;
	
	private State_Controller sc;
	private bool skipframe;
	
	private int numDead;
	private int i;
	
	void Awake()
	{
		sc = GetComponent<State_Controller>();
		numDead = CheckList.Length;
	}
	
	void OnEnable()
	{
	}
	
	void Update()
	{
		if(skipframe)
		{
			i = 0;
			
			foreach(var t in CheckList)
			{
				i += t.activeInHierarchy ? 0 : 1;
			}
			
			if(i >= numDead)
			{
				sc.Get_Msg(Message, sc);
				enabled = false;
			}
		}
			
		// Toggling here runs the check only on every other frame; an empty CheckList passes on the
		// first checked frame.
		skipframe = !skipframe;

	}
	
	void OnDrawGizmos()
	{
		foreach(var t in CheckList)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(transform.position, t.transform.position);
		}
	}
}
