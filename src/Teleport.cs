/*
 * When the player enters this trigger, the player character is moved to Target's position and
 * rotation and the "CharlieSpawn" effect is spawned there. The camera is then re-aimed and
 * snapped, and music restarts with the chosen track variant. Fog is either reset or set from the
 * New* fields, and two optional objects are toggled. In the editor, OnDrawGizmos draws an arc and
 * a sphere from the trigger to Target.
 */
using UnityEngine;

using Drakkar;

public class Teleport : DrakkarTrigger
{
    public Transform Target;
    public SoundFX Sfx;

	public bool ResetFogColor = true;
	public Color NewFog = Color.black;
	public float NewFogOffset, NewFogScale, NewSH9Scale;
	public Color NewFogToAmbient;
	
	
	public GameObject Activate;
	public GameObject Deactivate;

	public bool AlternateMusic;
	
	public override void TriggerEnter (Collider Coll)
	{
		if (Sfx) Charlie_SC.instance._audioM.AddSound(Sfx,0);
		
		Charlie_SC.instance._transform.position = Target.position;
		Charlie_SC.instance._transform.rotation = Target.rotation;
		D_MainSpawner.spawn("CharlieSpawn", Charlie_SC.instance._transform);
		Camera_SC.instance.TargetedObject = Target;
		Camera_SC.instance.SaveMode();
		Camera_SC.instance.Get_Msg("SnapToThis",Charlie_SC.instance);
		Camera_SC.instance.Get_Msg("LastMode",Charlie_SC.instance);

        MusicManager.instance.UseAlternate = AlternateMusic;
        MusicManager.PlayMusic();
		
		Charlie_SC.instance.CurrentActivator = null;



		// NewFog and the other fog fields are only read when ResetFogColor is false.
		if(ResetFogColor)
			FogManager.Reset();
		else
			FogManager.SetFog(NewFog, NewFogOffset, NewFogScale, NewSH9Scale, NewFogToAmbient);
		
		
		if(Activate) Activate.SetActive(true);
		if(Deactivate) Deactivate.SetActive(false);	
		
		
	}


	public override void OnDrawGizmos ()
	{
		if(Target){
			Gizmos.color = Color.cyan;
			DrakkarGizmos.DrawArc(transform.position, Target.position, 0.25f, Vector3.up);
			Gizmos.DrawSphere(Target.position, 0.3f);
		}
		base.OnDrawGizmos ();
	}
}
