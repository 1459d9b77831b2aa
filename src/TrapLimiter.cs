/*
 * During gameplay and outside combat, deactivates the whole root object once its renderer is not
 * visible. Update repeats this check every third frame.
 */
using UnityEngine;

public class TrapLimiter : MonoBehaviour {
	private GameObject _gameObject;
	private Renderer _renderer;
	void Awake () {
        _gameObject = transform.root.gameObject;
		_renderer = renderer;
	}
	
    void OnBecameInvisible()
    {
		if(!Game_SC.GameplayOn)
			return;

        if (!Player.InCombat)
        {
            _gameObject.SetActive(false);
        }
    }

	void Update()
	{
		if(!Game_SC.GameplayOn)
			return;
		
        if (Time.frameCount % 3 == 0)
            if (!_renderer.isVisible)
            {
                OnBecameInvisible();
            }
		
	}
}
