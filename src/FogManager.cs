/*
 * Pushes fog colour, start, multiplier and SH9 level to global shader values and sets ambient
 * light and the main camera background to match. The Inspector values are applied in Awake and,
 * while Active is true, in every LateUpdate; SetFog applies caller values and clears Active so
 * they are not overwritten, and Reset reapplies the Inspector values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FogManager : MonoBehaviour
{
	public static FogManager instance;
	
	public bool Active = true;

	public Color FogColor;
	public float FogScale;
	public float FogOffset;
	public Color FogToAmbient = new Color(0.5f, 0.5f, 0.5f, 1f);
	public float SH9Level = 0.8f;	
	void Awake()
	{
		instance = this;
		SetFogParams();
		
		Active = false;
	}
	
	public static void Reset()
	{
		if(instance)
			instance.SetFogParams();
	}

	public static void SetFog(Color fog, float offset, float scale, float SH9, Color fogToAmbient)
	{
		if(instance)
		{
			instance.Active = false;
			
			Shader.SetGlobalColor("_fog", fog);
			Shader.SetGlobalFloat("_fstart", offset);
			Shader.SetGlobalFloat("_fmult", scale);
			Shader.SetGlobalFloat("_SH9", SH9);
			// Ambient light is tinted by the fog colour, as in UpdateFog.
			RenderSettings.ambientLight = fog * fogToAmbient;
			
			if(Camera_SC.instance)
				Camera_SC.instance.maincamera.backgroundColor = fog;
			
		}
	}
	
	private void SetFogParams()
	{
		UpdateFog();
	}
	
	void LateUpdate()
	{
		if(Active)
			UpdateFog();
		
		
	}

	private void UpdateFog()
	{
		Shader.SetGlobalColor("_fog", FogColor);
		Shader.SetGlobalFloat("_fstart", FogOffset);
		Shader.SetGlobalFloat("_fmult", FogScale);
		Shader.SetGlobalFloat("_SH9", SH9Level);
		// Ambient is multiplied per channel, so the default grey FogToAmbient halves the fog
		// colour.
		RenderSettings.ambientLight = FogColor * FogToAmbient;
		
		if(Camera_SC.instance)
			Camera_SC.instance.maincamera.backgroundColor = FogColor;
	}
}
