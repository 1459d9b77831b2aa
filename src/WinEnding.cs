/*
 * Plays music on wake and ignores touch or confirm input for the first 3 seconds. After that, the
 * first such input ends the level and disables this component. Every frame it drives shader pulse
 * and halo values from real time.
 */
using UnityEngine;

public class WinEnding : MonoBehaviour 
{
	public Material LightHaloMaterial;
	float life;

	// Use this for initialization
	void Awake() {
		life = 0;
		MusicManager.PlayMusic();
	}
	
	// Update is called once per frame
	void Update ()
	{
		float pulse = 0;
		
		life += Time.deltaTime;
		
		if(life > 3.0f) {
			if(Drakkar.DrakkarInput.GetTouch() || Drakkar.DrakkarJoypad.GetConfirm()) {
				NewLevel.EndOfLevel();
				enabled = false;
			}
		}
		
		Shader.SetGlobalFloat("_pulse", 1.0f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 10.0f * Time.timeScale));
		pulse = 1.0f + 0.1f * Mathf.Sin(Time.realtimeSinceStartup * 40.0f * Time.timeScale);               
		Shader.SetGlobalFloat("_sillPulse", pulse);
		
		LightHaloMaterial.SetFloat("_Alpha", 1f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 100f));
	}
}
