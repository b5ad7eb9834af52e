using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Mobs as a level holds them: spawners, the player, and the mobs' trees, driver and pools at work.
public class MobTests : GameTest
{
    [Fact]
    public void ASingleRollFromAPoolWithALockedElitesSubpoolNeverComesBackEmpty()
    {
        Boot();
        Random.InitState(5);
        for (int i = 0; i < 300; i++)
        {
            List<string> rolled = SL0Wrapper.RollMob(MobPoolName.I_A_HIGH, 1, 1, 1, 0.5f);
            Assert.Contains(rolled[0], new[] { "Drone", "Sentinel", "Hunter" });
        }
    }
}
