/*
 * Once in Awake, publishes the light's forward direction and intensity-scaled colour as global
 * shader vectors; later changes are not reapplied.
 */
using UnityEngine;
using Drakkar;

public class DirLightParams : MonoBehaviour
{
	void Awake()
	{
		Shader.SetGlobalVector("_dirL", new Vector4(transform.forward.x, transform.forward.y, transform.forward.z, 0));
		Shader.SetGlobalVector("_colL", new Vector4(light.color.r, light.color.g, light.color.b, 1) * light.intensity);
	}
}
