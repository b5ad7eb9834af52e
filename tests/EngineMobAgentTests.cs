/*
 * Runs MobAgent's AI against a proxy body and checks the order and timing of what the AI asks of
 * it. FakeMob answers every IAIInterface member: getters read the values dictionary, setters write
 * into it, and every other call is recorded as text with the Time.time it came at, so the test can
 * compare call times and parse vector arguments back out.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The mob's body as its AI sees it: answers with the values it is given and notes each call with its time.
public class FakeMob : DispatchProxy
{
    public readonly List<KeyValuePair<string, float>> calls = new List<KeyValuePair<string, float>>();
    public readonly Dictionary<string, object> values = new Dictionary<string, object>();

    /// <summary>
    /// A getter, or a method with an entry under its name, returns that entry; otherwise value
    /// types get their default and the rest null. Arguments format as in "OnStunned(True)" or
    /// "AlertFriends(150)".
    /// </summary>
    protected override object Invoke(MethodInfo m, object[] args)
    {
        string name = m.Name.StartsWith("get_") ? m.Name.Substring(4) : m.Name;
        if (m.Name.StartsWith("set_")) values[m.Name.Substring(4)] = args[0];
        else if (!m.Name.StartsWith("get_")) calls.Add(new KeyValuePair<string, float>(name + "(" + string.Join(",", args) + ")", Time.time));
        if (values.TryGetValue(name, out object v)) return v;
        return m.ReturnType.IsValueType && m.ReturnType != typeof(void) ? System.Activator.CreateInstance(m.ReturnType) : null;
    }

    public float When(string call)
    {
        // A call never made matches nothing, and Find's default pair gives 0.
        return calls.Find(c => c.Key == call).Value;
    }
}

public class EngineMobAgentTests : GameTest
{
    static Vector3 Arg(string call)
    {
        // A Vector3 argument formats as "(x, y, z)", so "SetThrustState((1.0, 0.0, -1.0))" yields
        // the three numbers after the double bracket.
        string[] v = call.Substring(call.IndexOf("((") + 2).TrimEnd(')').Split(',');
        System.Func<int, float> at = i => float.Parse(v[i], System.Globalization.CultureInfo.InvariantCulture);
        return new Vector3(at(0), at(1), at(2));
    }

    [Fact]
    public void MobAgentsTreeHoldsAStunnedMobForItsStunTimeThenTurnsAndThrustsAtTheSeenPlayer()
    {
        // A fixed seed keeps Random's sequence, and with it the asserted angles, the same each
        // run.
        Random.InitState(3);
        MobAgent agent = new GameObject("Mob").AddComponent<MobAgent>();
        IAIInterface body = DispatchProxy.Create<IAIInterface, FakeMob>();
        FakeMob mob = (FakeMob)body;
        mob.values["transform"] = agent.transform;
        mob.values["rb"] = agent.gameObject.AddComponent<Rigidbody>();
        mob.values["hits"] = new List<MobHitData> { new MobHitData(0f, PlayerID.ONE, 10f, 1f, 0.5f, 0.5f) };
        mob.values["PollProximitySensor"] = new List<RaycastHit>();
        mob.values["canSeePlayer"] = true;
        mob.values["playerPos"] = new Vector3(100f, 0f, -100f);

        agent.Init(body);
        Engine.Run(120);

        Assert.InRange(mob.When("OnStunned(False)") - mob.When("OnStunned(True)"), 0.5f, 0.7f);
        Assert.True(mob.When("Fire1State(False)") < mob.When("OnStunned(False)"));
        Assert.True(mob.When("AlertFriends(150)") >= mob.When("OnStunned(False)"));
        Assert.Equal(true, mob.values["isAlert"]);
        // toward the player, within the scatter that its target takes
        Assert.Contains(mob.calls, c => c.Key.StartsWith("SetThrustState((") && Vector3.Angle(Arg(c.Key), new Vector3(1f, 0f, -1f)) < 15f);
        Assert.Contains(mob.calls, c => c.Key.StartsWith("RotateState((") && Vector3.Angle(Arg(c.Key), Vector3.up) < 15f);
        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain("not implemented", log);
    }
}
