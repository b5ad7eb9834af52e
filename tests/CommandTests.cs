/*
 * Boots the game's MainContext and checks commands through the signals that start them: a pooled
 * crafting command reused across two dispatches, and the fade command run in scaled and in real
 * time. Each test builds its objects, gets the signal from the injection binder, dispatches it,
 * and then advances frames with Engine.Run before asserting. WorldFadeCamera adds a
 * CameraWorldFade under the GameBootstrap and runs one frame so the fade tests have a camera to
 * step through.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CommandTests : GameTest
{
    // CraftDummySignal is bound .Pooled(): the command made for the first craft runs again for the second, with its values;
    // each time it makes the blueprint's module with the parts' factors averaged
    [Fact]
    public void PooledCraftCommandIsReusedWithTheValuesOfEachDispatch()
    {
        MainContext context = Boot();
        IBlueprint rifle = context.injectionBinder.GetInstance<IBlueprintManager>().unlockables.Cast<IBlueprint>().First(b => b.resultName == "PlasmaRifle");
        IModuleManager prims = context.injectionBinder.GetInstance<IModuleManager>(ModuleType.PRIMARY);
        GameObject blaster = prims.Spawn("Blaster"), cannon = prims.Spawn("Autocannon");
        // One frame passes after spawning, so any start-up work the modules do is finished before
        // their damage factors are read.
        Engine.Run(1);
        var parts = new List<IModule_Mediator> { blaster.GetComponent<IModule_Mediator>(), cannon.GetComponent<IModule_Mediator>() };
        // dmgA and dmgB are the inputs the crafts are checked against: the first craft averages
        // both parts, and the second uses only the blaster.
        float dmgA = blaster.GetComponentInChildren<ModuleFactors>().factors[ModuleFactor.DAMAGE], dmgB = cannon.GetComponentInChildren<ModuleFactors>().factors[ModuleFactor.DAMAGE];
        CraftDummyParent first = new GameObject("First").AddComponent<CraftDummyParent>();
        CraftDummyParent second = new GameObject("Second").AddComponent<CraftDummyParent>();
        CraftDummySignal craft = context.injectionBinder.GetInstance<CraftDummySignal>();

        craft.Dispatch(first, parts, rifle);
        // Both dispatches are made before any frame runs, so the pooled command gets the second,
        // one-part list (parts.GetRange(0, 1) holds only the blaster) right after the first.
        craft.Dispatch(second, parts.GetRange(0, 1), rifle);
        Engine.Run(1);

        Assert.Equal(1, first.transform.childCount);
        Assert.Equal(1, second.transform.childCount);
        Assert.StartsWith("PlasmaRifle", first.GetComponentInChildren<WeaponPrimary_View>().name);
        // For example, a blaster damage of 10 and a cannon damage of 20 should give the rifle
        // under First a damage of 15. The 5 is the number of decimal places compared.
        Assert.Equal((dmgA + dmgB) / 2f, first.GetComponentInChildren<ModuleFactors>().factors[ModuleFactor.DAMAGE], 5);
        // Second got only the blaster, so its average is dmgA itself. This shows the reused
        // command did not keep the two parts from the first dispatch.
        Assert.Equal(dmgA, second.GetComponentInChildren<ModuleFactors>().factors[ModuleFactor.DAMAGE], 5);
    }

    static CameraWorldFade WorldFadeCamera()
    {
        CameraWorldFade fade = new GameObject("WorldCam").AddComponent<CameraWorldFade>();
        fade.transform.SetParent(Object.FindObjectOfType<GameBootstrap>().transform);
        Engine.Run(1);
        return fade;
    }

    // FadeSceneCmd retains itself, steps every camera through the stages (running callback stages between) and
    // releases with the end callback once the last stage has ended.
    [Fact]
    public void FadeCommandRetainsUntilItsLastStageEndsThenCallsBackOnce()
    {
        MainContext context = Boot();
        WorldFadeCamera();
        int middle = 0, ends = 0;
        // Two 0.25 s fades with a callback stage between them, so the whole fade takes about half
        // a second of game time.
        FadeStage[] stages = { new FadeStage(0f, 1f, 0.25f), new FadeStage(() => middle++), new FadeStage(1f, 0f, 0.25f) };

        context.injectionBinder.GetInstance<FadeSignal>().Dispatch(stages, () => ends++, false);
        // At 1/60 s a frame, 20 frames are about 0.33 s: the first stage and the callback stage
        // are done, but the second fade is not, so the end callback has not fired yet.
        Engine.Run(20);
        Assert.Equal((1, 0), (middle, ends));
        // By 40 frames (about 0.67 s) both 0.25 s stages are over and the end callback has fired.
        Engine.Run(20);
        Assert.Equal((1, 1), (middle, ends));
        // Thirty more frames check that the end callback does not fire again once the command has
        // released itself.
        Engine.Run(30);
        Assert.Equal(1, ends);
    }

    // Menus pause the game (ITime.Pause) and fade in real time.
    [Fact]
    public void RealtimeFadeEndsWhileTheGameIsPaused()
    {
        MainContext context = Boot();
        WorldFadeCamera();
        // Pausing stops scaled time, so only the fade that runs in real time should finish below.
        context.injectionBinder.GetInstance<ITime>().Pause();
        bool scaledEnded = false, realEnded = false;
        FadeSignal fade = context.injectionBinder.GetInstance<FadeSignal>();

        fade.Dispatch(new[] { new FadeStage(0f, 0.5f, 0.2f) }, () => realEnded = true, true);
        // Twenty frames of real time are about 0.33 s, which is past the 0.2 s stage.
        Engine.Run(20);

        Assert.True(realEnded);
        // The same kind of fade in scaled time must not finish while the game stays paused.
        fade.Dispatch(new[] { new FadeStage(0.5f, 0f, 0.2f) }, () => scaledEnded = true, false);
        Engine.Run(20);
        Assert.False(scaledEnded);
    }
}
