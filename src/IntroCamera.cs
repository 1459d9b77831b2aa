/*
 * Plays a 2.5-second intro shot. Show copies the main camera's background and far clip, pauses
 * gameplay, swaps to this camera and restarts the chosen clip from time zero. A delayed Hide then
 * restores gameplay and the main camera.
 */
using UnityEngine;
using Drakkar;

public class IntroCamera : MonoBehaviour
{
    public Camera   cam;
    [AnimSelector]
    public string   anim;
    private Animation _animation;
    #region Monobehaviour functions
    private void Awake()
    {
        this._animation        = this.animation;
        // Kept off until Show swaps it in for the main camera.
        this.cam.enabled = false;
    }
    #endregion
    public void Show()
    {
        cam.backgroundColor = Camera_SC.instance.maincamera.backgroundColor;
        cam.farClipPlane = Camera_SC.instance.maincamera.farClipPlane;

        Game_SC.GameplayOn = false;
        Camera_SC.instance.maincamera.enabled = false;
        this.cam.enabled = true;

        this._animation.Stop();
        this._animation[this.anim].time = 0;
        this._animation.Play(this.anim);
        Drakkar.Tweener.DelayCall(this, this.Hide, 2.5f);
    }

    private void Hide(float t)
    {
        Game_SC.GameplayOn = true;
        Camera_SC.instance.maincamera.enabled = true;
        this.cam.enabled = false;
    }
}
