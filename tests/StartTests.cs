/*
 * Checks the boot path end to end. A booted context must log Bootstrapped once, log no exception
 * or error text, and hold the expected setting values. The Host assembly's entry point, fed
 * console commands, must quit and write prefs.json, and Application.Quit alone must set the
 * quitting setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootRunsTheStartCommandOnceAndAppViewFillsTheSettings()
    {
        MainContext context = Boot();
        Engine.Run(60);

        Assert.Single(log.Split('\n'), l => l.Trim() == "Bootstrapped");
        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain("Error", log);
        Dictionary<ProjectileSpeed, float> speeds = context.injectionBinder.GetInstance<ISetting<Dictionary<ProjectileSpeed, float>>>().val;
        Assert.Equal(300f, speeds[ProjectileSpeed.P_FAST]);
        Assert.Equal(20f, context.injectionBinder.GetInstance<ISetting<float>>(SWorld.fAMMO_DECAY).val);
        Assert.False(context.injectionBinder.GetInstance<ISetting<bool>>(GApp.bQUITTING).val);
    }

    [Fact]
    public void TheHostBootsRunsItsCommandsAndQuitsWithThePrefsSaved()
    {
        // Console input is replaced before the entry point runs, so the host reads these four
        // lines as its commands.
        Console.SetIn(new StringReader("frames 30\nscreen\nquit\nframes 30\n"));
        Assembly.Load("Host").EntryPoint.Invoke(null, new object[] { new string[0] });

        Assert.Single(log.Split('\n'), l => l.Trim() == "Bootstrapped");
        Assert.Contains("selected: none", log);
        Assert.DoesNotContain("Exception", log);
        Assert.True(Engine.quitRequested);
        Assert.True(File.Exists(Path.Combine(dataDir, "PlayerData", "Settings", "prefs.json")));
    }

    [Fact]
    public void QuitMarksTheAppAsQuitting()
    {
        MainContext context = Boot();
        // No quit signal is dispatched here; the quitting setting must follow from
        // Application.Quit alone.
        Application.Quit();

        Assert.True(Engine.quitRequested);
        Assert.True(context.injectionBinder.GetInstance<ISetting<bool>>(GApp.bQUITTING).val);
    }
}
