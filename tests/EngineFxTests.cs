/*
 * Drives each effect component for a counted number of frames with Engine.Run, then checks the
 * values it leaves on its transform, CanvasGroup, Text or ParticleSystem. Frame counts read as
 * time at 1/60 s a frame, which the spinner test pins down: 60 frames at 90 degrees a second give
 * 90 degrees. Private serialized fields are set by name through Set. The curves from
 * Inspector.Linear are what the halfway checks rely on, and Random.InitState makes the random
 * effects repeatable.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EngineFxTests : GameTest
{
    [Fact]
    public void SpinnerTurnsAtItsRatePerSecond()
    {
        Spinner spinner = new GameObject("Fan").AddComponent<Spinner>();
        spinner.rate = new Vector3(0f, 90f, 0f);

        Engine.Run(60);
        Assert.Equal(90f, spinner.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void CanvasFaderFadesInAlongItsCurveRestsThenFadesOutAndDeactivates()
    {
        GameObject panel = new GameObject("Panel");
        CanvasGroup group = panel.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        CanvasFader fader = panel.AddComponent<CanvasFader>()
            .Set("_fade", Inspector.Linear()).Set("_timeIn", 0.5f).Set("_timeOut", 0.25f);

        fader.FadeIn();
        // Fifteen frames are 0.25 s, half of the 0.5 s fade-in, so the linear curve gives an alpha
        // of 0.5.
        Engine.Run(15);
        Assert.Equal(0.5f, group.alpha, 2);
        // Thirty-two frames in all pass the end of the 0.5 s fade-in. Alpha then rests at 1 and
        // the fader has disabled itself.
        Engine.Run(17);
        Assert.Equal(1f, group.alpha);
        Assert.False(fader.enabled);

        fader.FadeOut();
        // Seventeen frames (about 0.28 s) cover the 0.25 s fade-out, after which the panel is
        // deactivated as well as faded.
        Engine.Run(17);
        Assert.Equal(0f, group.alpha);
        Assert.False(panel.activeSelf);
    }

    [Fact]
    public void FlasherFlashesHoldsThenReleasesAndResetStopsAFlash()
    {
        GameObject lamp = new GameObject("Lamp");
        CanvasGroup group = lamp.AddComponent<CanvasGroup>();
        Flasher flasher = lamp.AddComponent<Flasher>().Set("_flashCurve", Inspector.Linear());
        Engine.Run(1);

        flasher.Flash(0.5f, 1f, false, false, -1f, 0.25f, 0.25f);
        Engine.Run(10);
        Assert.InRange(group.alpha, 0.2f, 0.5f);
        Engine.Run(25);
        Assert.Equal(1f, group.alpha);
        Engine.Run(30);
        Assert.Equal(0f, group.alpha);

        flasher.Flash(0.5f, 1f, false);
        Engine.Run(5);
        // Reset midway through a flash stops it, and alpha then stays at the value given to Reset
        // for the next 40 frames.
        flasher.Reset(0.75f);
        Engine.Run(40);
        Assert.Equal(0.75f, group.alpha);
    }

    [Fact]
    public void GuiPulserSwellsAndSettlesBackAndARepulseRestarts()
    {
        GuiPulser pulser = new GameObject("Icon").AddComponent<GuiPulser>();
        Engine.Run(1);

        pulser.Pulse();
        Assert.InRange(pulser.transform.localScale.x, 1.9f, 2f);
        Engine.Run(6);
        Assert.InRange(pulser.transform.localScale.x, 1.3f, 1.6f);
        // A second pulse partway down starts again from the top rather than continuing from the
        // current scale.
        pulser.Pulse();
        Assert.InRange(pulser.transform.localScale.x, 1.9f, 2f);
        // Thirteen frames after the restart (about 0.22 s), the scale is back at exactly one.
        Engine.Run(13);
        Assert.Equal(Vector3.one, pulser.transform.localScale);
    }

    [Fact]
    public void TextGarblerGarblesItsTextThenSettlesOnIt()
    {
        // A fixed seed makes the garbled characters the same on every run.
        Random.InitState(7);
        GameObject label = new GameObject("Label");
        Text text = label.AddComponent<Text>();
        text.text = "HULL BREACH";
        label.AddComponent<TextGarbler>().Set("_attack", 0.2f).Set("_sustain", 0.1f).Set("_decay", 0.2f);

        // The garbler hides the text as soon as it is added, before any frame runs.
        Assert.False(text.enabled);
        // Twelve frames are 0.2 s, the end of the attack: the text is shown again with only part
        // of its length.
        Engine.Run(12);
        Assert.True(text.enabled);
        Assert.InRange(text.text.Length, 2, 10);
        // Comparing against the prefix of the same length shows that the shown characters are
        // garbled, not just a shortened string.
        Assert.NotEqual("HULL BREACH".Substring(0, text.text.Length), text.text);
        // Seventy-two frames (1.2 s) are well past attack, sustain and decay together (0.5 s), so
        // the text has settled on the original.
        Engine.Run(60);
        Assert.Equal("HULL BREACH", text.text);
    }

    [Fact]
    public void EmitAfterRandomTimePlaysItsParticlesWithinItsDelayRange()
    {
        GameObject vent = new GameObject("Vent");
        ParticleSystem ps = vent.AddComponent<ParticleSystem>();
        // The system starts out playing, so it is stopped first; this way the test only sees
        // EmitAfterRandomTime start it.
        ps.Stop();
        vent.AddComponent<EmitAfterRandomTime>().Set("_min", 0.5f).Set("_max", 1f);

        // Twenty-nine frames (about 0.48 s) fall short of the 0.5 s minimum delay. Sixty-two
        // frames (about 1.03 s) pass the 1 s maximum.
        Engine.Run(29);
        Assert.False(ps.isPlaying);
        Engine.Run(33);
        Assert.True(ps.isPlaying);
    }

    [Fact]
    public void KillEmitterOnSleepDestroysTheEmitterOnceItsParticlesHaveDied()
    {
        KillEmitterOnSleep killer = new GameObject("Sparks").AddComponent<KillEmitterOnSleep>();
        ParticleSystem ps = killer.GetComponent<ParticleSystem>();
        ps.loop = false;
        ps.duration = 1f;
        ps.startLifetime = 0.5f;

        // Not looping, with a 1 s duration and a 0.5 s lifetime, the system counts as alive for
        // 1.5 s, or 90 frames. It survives 85 frames and is gone by frame 165.
        Engine.Run(85);
        Assert.True(killer != null);
        Engine.Run(80);
        Assert.True(killer == null);
    }

    [Fact]
    public void ExplosionStreamerFliesOutSlowingDownAndEasesItsParticlesThenStopsEmitting()
    {
        Random.InitState(5);
        ExplosionStreamer streamer = new GameObject("Streamer").AddComponent<ExplosionStreamer>();
        ParticleSystem ps = streamer.GetComponent<ParticleSystem>();
        streamer.Go();

        Engine.Run(60);
        Assert.True(streamer.enabled);
        Assert.InRange(ps.startSize, 0.2f, 1f);
        // By 121 frames (about 2 s) the streamer has disabled itself and left its particle
        // settings at their final values.
        Engine.Run(61);
        Assert.False(streamer.enabled);
        Assert.False(ps.emission.enabled);
        Assert.Equal(0.2f, ps.startSize, 2);
        Assert.Equal(15f, ps.startLifetime, 1);
        // Only the distance from the origin is bounded, so the seeded flight path itself is not
        // pinned down.
        Assert.InRange(streamer.transform.position.magnitude, 10f, 50f);
    }

    [Fact]
    public void PulserPulsesUntilStoppedThenSettlesBackOrStopsAtOnce()
    {
        Pulser pulser = new GameObject("Prompt").AddComponent<Pulser>()
            .Set("_pulseCurve", Inspector.Linear()).Set("_attackCurve", Inspector.Linear()).Set("_sustainCurve", Inspector.Linear());
        CanvasGroup group = pulser.GetComponent<CanvasGroup>();
        Engine.Run(1);

        pulser.StartPulse();
        Engine.Run(30);
        Assert.InRange(group.alpha, 0.4f, 0.6f);
        pulser.StopPulse();
        // StopPulse with no argument lets alpha settle back to 1 over the next frames.
        Engine.Run(10);
        Assert.Equal(1f, group.alpha);

        pulser.StartPulse();
        Engine.Run(10);
        Assert.True(group.alpha < 0.5f);
        // StopPulse(true) puts alpha back to 1 at once, with no frame run in between.
        pulser.StopPulse(true);
        Assert.Equal(1f, group.alpha);
    }
}
