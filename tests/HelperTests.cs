/*
 * Loads a scene with Play.Start and advances it with Play.Run scripts of frame counts, walks to
 * named objects, and pad, key and touch commands, then reads what the scene's helpers leave
 * behind: global shader properties, render settings, renderer and material state, transforms and
 * physics. Near compares floats with a 0.01 margin either side, for values computed in floating
 * point. Frame counts convert to time at 30 frames a second, as the 45 frames noted as 1.5 s in
 * the pooled body test show.
 */
using UnityEngine;
using Xunit;

/// <summary>The scene helpers in the levels and the Moga SDK's example scenes.</summary>
[Collection("Engine")]
public class HelperTests
{
    static void Near(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.01f, expected + 0.01f);
    }

    static Renderer Part(string path)
    {
        return GameObject.Find(path).GetComponent<Renderer>();
    }

    [Fact]
    public void LevelLookComesFromItsFogLightAndHalo()
    {
        Play.Start("Level 1");
        // Ten frames let the helpers push the level's fog, light and ambient values to the global
        // shader state.
        Play.Run("frames 10");
        Color fog = Shader.GetGlobalColor("_fog");
        Assert.Equal(new Color(0.2f, 0.18f, 0.3f, 1f), fog);
        Near(10f, Shader.GetGlobalFloat("_fstart"));
        Near(0.02f, Shader.GetGlobalFloat("_fmult"));
        Near(0.8f, Shader.GetGlobalFloat("_SH9"));
        Near(0.1f, RenderSettings.ambientLight.r);
        // The camera's clear colour is the same value as the global fog colour.
        Assert.Equal(fog, Camera.main.backgroundColor);
        Transform sun = GameObject.Find("Directional Light").transform;
        Near(sun.forward.y, Shader.GetGlobalVector("_dirL").y);
        Near(0.9f, Shader.GetGlobalVector("_colL").z);
        Assert.False(GameObject.Find("SH9Pivot").GetComponent<SH9Pivot>().enabled);
        // The halo is lit (pulse times a full fade) while the camera is near; farther off it dims.
        float lit = Part("Lamp/Halo").sharedMaterial.color.r;
        Assert.InRange(lit, 0.9f, 1.1f);
        Play.Run("walk Gear", "frames 60");
        // After walking to the gear the halo must drop at least 0.05 below its lit value yet stay
        // above 0.05.
        Assert.InRange(Part("Lamp/Halo").sharedMaterial.color.r, 0.05f, lit - 0.05f);
    }

    [Fact]
    public void TeleportsSetTheirOwnFogAndResetTheLevels()
    {
        Play.Start("Level 1");
        // The cave zone swaps in a darker fog and halves _SH9 from 0.8 to 0.4; walking into the
        // teleport puts the level's own values back.
        Play.Run("frames 5", "walk Cave", "frames 5");
        Assert.Equal(new Color(0.05f, 0.05f, 0.1f, 1f), Shader.GetGlobalColor("_fog"));
        Near(0.4f, Shader.GetGlobalFloat("_SH9"));
        Assert.Equal(new Color(0.1f, 0.1f, 0.15f, 1f), RenderSettings.ambientLight);
        Assert.Equal(new Color(0.05f, 0.05f, 0.1f, 1f), Camera.main.backgroundColor);
        Play.Run("walk Teleport", "frames 5");
        Assert.Equal(new Color(0.2f, 0.18f, 0.3f, 1f), Shader.GetGlobalColor("_fog"));
        Near(0.8f, Shader.GetGlobalFloat("_SH9"));
        Near(0.09f, RenderSettings.ambientLight.g);
    }

    [Fact]
    public void HaloIsOffAtLowQuality()
    {
        Play.Start("Level 1");
        // The quality flag is set before any further frame, so it is already off when the halo
        // helper next updates.
        Player.SaveGame.HighQuality = false;
        Play.Run("frames 3");
        // GameObject.Find does not return inactive objects, so the halo is reached through its
        // parent with transform.Find.
        Assert.False(GameObject.Find("Lamp").transform.Find("Halo").gameObject.activeSelf);
    }

    [Fact]
    public void HerosHairShowsAndHidesWithTheBody()
    {
        Play.Start("Level 1");
        Play.Run("frames 5");
        Charlie_SC.instance.DieWithRagdoll();
        Play.Run("frames 1");
        Assert.False(Part("Charlie/MeshRoot/Hair").enabled);
        Charlie_SC.instance.Revive();
        Play.Run("frames 1");
        Assert.True(Part("Charlie/MeshRoot/Hair").enabled);
    }

    [Fact]
    public void PooledBodyDissolvesThenSwitchesOffAndACancelledFadeStartsOver()
    {
        Play.Start("Level 1");
        Play.Run("frames 5");
        GameObject body = D_MainSpawner.spawn("WEREWOLFRagdoll", Charlie_SC.instance.transform);
        Material m = body.transform.Find("Mesh").GetComponent<Renderer>().sharedMaterial;
        ParticleSystem dust = body.transform.Find("Dust").GetComponent<ParticleSystem>();
        // The dust starts between frame 16 and frame 22 after the spawn, while _Spread is still 0.
        Play.Run("frames 16");
        Assert.False(dust.isPlaying);
        Play.Run("frames 6");
        Assert.True(dust.isPlaying);
        Assert.Equal(0f, m.GetFloat("_Spread"));
        Play.Run("frames 23");
        // 1.5 s: the spread is done and the balance is on its way; the body is static now.
        Near(0.2f, m.GetFloat("_Spread"));
        Assert.InRange(m.GetFloat("_Balance"), 0.05f, 0.95f);
        Assert.Equal(LayerMask.NameToLayer("DynamicToStatic"), body.layer);
        // Switched off mid-fade and taken again: the fade starts over and the old timeline is gone.
        body.SetActive(false);
        // m, taken from the first spawn, reads 0 again right after this spawn: a new spawn
        // restarts the fade and puts the layer back to Dynamics.
        body = D_MainSpawner.spawn("WEREWOLFRagdoll", Charlie_SC.instance.transform);
        Assert.Equal(0f, m.GetFloat("_Balance"));
        Assert.Equal(LayerMask.NameToLayer("Dynamics"), body.layer);
        // Counting from the respawn: at 45 frames _Balance is only 0.05 to 0.2, at 86 frames it is
        // 1 with the body still on, and at 91 frames the body is off.
        Play.Run("frames 45");
        Assert.True(body.activeSelf);
        Assert.InRange(m.GetFloat("_Balance"), 0.05f, 0.2f);
        Play.Run("frames 41");
        Assert.True(body.activeSelf);
        Assert.Equal(1f, m.GetFloat("_Balance"));
        Play.Run("frames 5");
        Assert.False(body.activeSelf);
    }

    [Fact]
    public void TrapOffScreenSwitchesOffOnlyOutOfCombat()
    {
        Play.Start("Level 3");
        // The hero picks up the leghold and is told to set it, which places the LegholdTrap clone;
        // the teleport then takes the hero away from it.
        Play.Run("frames 10", "walk LEGHOLD", "frames 10", "msg Charlie SetTrap", "frames 5");
        GameObject trap = GameObject.Find("LegholdTrap(Clone)");
        Play.Run("walk Teleport", "frames 30");
        // Off screen, but the wolf still hunts the hero.
        Assert.True(Player.InCombat);
        Assert.True(trap.activeSelf);
        // Switching the wolf off ends combat, and 90 frames later the off-screen trap is switched
        // off too.
        GameObject.Find("WEREWOLF").SetActive(false);
        Play.Run("frames 90");
        Assert.False(Player.InCombat);
        Assert.False(trap.activeSelf);
    }

    [Fact]
    public void MogaProModelFollowsThePad()
    {
        Play.Start("ExampleScene_MogaPro");
        Renderer power = Part("MogaPro/ControllerPowerLight");
        // The power light is off after 80 frames and on with the off material by 120; connecting a
        // pad switches it to the on material.
        Play.Run("frames 80");
        Assert.False(power.enabled);
        Play.Run("frames 40");
        Assert.True(power.enabled);
        Assert.Equal("PowerOff", power.sharedMaterial.name);
        Play.Run("pad");
        Assert.Equal("PowerOn", power.sharedMaterial.name);
        Transform a = GameObject.Find("MogaPro/A_Pro").transform;
        Play.Run("hold JoystickButton0");
        Near(-0.02f, a.localPosition.z);
        Play.Run("up JoystickButton0", "pad stick 1 0", "pad L2 1", "pad Up");
        Near(0f, a.localPosition.z);
        // The stick, held for 9 frames, reached its 20 degree limit; the trigger is fully in.
        Near(340f, GameObject.Find("MogaPro/Left_Stick_Pro").transform.localRotation.eulerAngles.y);
        // Euler angles are reported in 0 to 360, so the stick's -20 degrees reads as 340 and the
        // trigger's -12.5 as 347.5.
        Near(347.5f, GameObject.Find("MogaPro/L2_Pro").transform.localRotation.eulerAngles.x);
        Near(0f, GameObject.Find("MogaPro/DPadX").transform.localRotation.eulerAngles.x);
        Play.Run("pad stick 0 0");
        Near(0f, GameObject.Find("MogaPro/Left_Stick_Pro").transform.localRotation.eulerAngles.y);
        Transform arm = GameObject.Find("MogaPro/Arm_Pivot").transform;
        Play.Run("pad L1+R1", "frames 90");
        // L1 and R1 held together for 90 frames swing the arm to between 25 and 30 degrees below
        // zero, read as 330 to 335.
        Assert.InRange(arm.localRotation.eulerAngles.x, 330f, 335f);
        Rigidbody body = GameObject.Find("MogaPro").rigidbody;
        Assert.NotEqual(Vector3.zero, body.angularVelocity);
        // A and B sent one after the other leave the model spinning; sent together they zero its
        // angular velocity.
        Play.Run("pad A", "pad B");
        Assert.NotEqual(Vector3.zero, body.angularVelocity);
        Play.Run("pad A+B");
        Assert.Equal(Vector3.zero, body.angularVelocity);
    }

    [Fact]
    public void ModelSpinsFromAFlickSlowsAndStopsButAHoldStopsIt()
    {
        Play.Start("ExampleScene_ModelSpin");
        Transform model = GameObject.Find("Model").transform;
        // A 60-pixel drag to the right then a release flicks the model: within 10 frames it turns
        // more than 10 degrees, and 90 frames later it has stopped.
        Play.Run("frames 3", "touch 640 360", "drag 700 360", "release");
        float a = model.eulerAngles.y;
        Play.Run("frames 10");
        Assert.True(model.eulerAngles.y > a + 10f);
        Play.Run("frames 90");
        a = model.eulerAngles.y;
        Play.Run("frames 10");
        Near(a, model.eulerAngles.y);
        // Here the finger stays down after the drag; once held still the model does not turn, and
        // releasing without moving adds no spin.
        Play.Run("touch 640 360", "drag 700 360", "frames 2");
        a = model.eulerAngles.y;
        Play.Run("frames 10", "release", "frames 10");
        Near(a, model.eulerAngles.y);
    }
}
