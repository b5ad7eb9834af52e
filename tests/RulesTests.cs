/*
 * Checks game rules that need no booted context: enum comparers used as dictionary and set keys,
 * time and enum helpers, typed blackboard storage, weighted drop pools, setting change events and
 * A* pathing between rooms. Each test builds its own objects. The pool test seeds
 * UnityEngine.Random so its rolls repeat. The path test places Room components on new game
 * objects, whose positions give the distances.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class RulesTests : GameTest
{
    [Fact]
    public void EnumComparersKeyDictionariesByValue()
    {
        var players = new Dictionary<PlayerID, string>(new PlayerIDComparer()) { { PlayerID.ONE, "one" }, { PlayerID.TWO, "two" } };
        var speeds = new Dictionary<ProjectileSpeed, float>(new ProjectileSpeedComparer()) { { ProjectileSpeed.P_FAST, 300f } };
        // DAMAGE is added twice, so the comparer must treat equal values as one key and leave a
        // single entry.
        var factors = new HashSet<ModuleFactor>(new ModuleFactorComparer()) { ModuleFactor.DAMAGE, ModuleFactor.DAMAGE };
        var biomes = new Dictionary<Biome, int>(new BiomeComparer()) { { Biome.LAVA, 1 } };

        Assert.Equal("two", players[PlayerID.TWO]);
        Assert.False(players.ContainsKey(PlayerID.THREE));
        Assert.Equal(300f, speeds[ProjectileSpeed.P_FAST]);
        Assert.False(speeds.ContainsKey(ProjectileSpeed.S_FAST));
        Assert.Single(factors);
        Assert.False(new BiomeComparer().Equals(Biome.LAVA, Biome.CRYSTAL));
        Assert.Equal(1, biomes[Biome.LAVA]);
    }

    [Fact]
    public void ToolsFormatTimesAndNamesAndCycleEnumsWithWrapAndSkipFirst()
    {
        // 125.7 s is 2 min 5.7 s, so the fraction is dropped and the seconds are padded to two
        // digits; 59.99 giving 0:59 shows that seconds are cut off, not rounded.
        Assert.Equal("2:05", Tools.TimeToString(125.7f));
        Assert.Equal("0:59", Tools.TimeToString(59.99f));
        Assert.Equal("PLASMA", Tools.ToString(AmmoType.PLASMA));
        Assert.Equal(GameMode.CMP_MAIN, Tools.NextEnumValue(GameMode.CMP));
        // These asserts fix the order as NONE first, then CMP, then CMP_MAIN, with COMFORT last.
        // Stepping past COMFORT wraps to NONE, and passing true skips NONE in both directions.
        Assert.Equal(GameMode.NONE, Tools.NextEnumValue(GameMode.COMFORT));
        Assert.Equal(GameMode.CMP, Tools.NextEnumValue(GameMode.COMFORT, true));
        Assert.Equal(GameMode.COMFORT, Tools.PrevEnumValue(GameMode.NONE));
        Assert.Equal(GameMode.COMFORT, Tools.PrevEnumValue(GameMode.CMP, true));
        Assert.Equal(GameMode.CMP, Tools.PrevEnumValue(GameMode.CMP_MAIN, true));
    }

    [Fact]
    public void BlackboardKeepsTypedFieldsApartRemovesAnyTypeAndClearKeepsPerms()
    {
        var board = new Blackboard();
        board.Put("stun", 1.5f);
        board.Put("target", new Vector3(1f, 2f, 3f));
        board.PutPerm("armored", true);

        Assert.True(board.Fetch("stun", out float stun) && stun == 1.5f);
        // A float stored under "stun" is not found when asked for as an int, so each type keeps
        // its own fields.
        Assert.False(board.Fetch("stun", out int _));
        Assert.Equal(new Vector3(1f, 2f, 3f), board.FetchAny("target"));
        Assert.True(board.RemoveAny("stun"));
        Assert.False(board.HasField("stun"));
        // Removing a second time returns false, since nothing is left under that name.
        Assert.False(board.RemoveAny("stun"));

        // Clear drops the ordinary fields but keeps the one stored with PutPerm.
        board.Clear();
        Assert.False(board.HasField("target"));
        Assert.Null(board.FetchAny("target"));
        Assert.Equal(true, board.FetchPerm("armored"));
    }

    [Fact]
    public void PoolRollsDistinctEntriesByWeightWithinItsCountRules()
    {
        // A fixed seed keeps the rolls and the weighted counts below repeatable.
        Random.InitState(11);
        DropPool pool = JsonConvert.DeserializeObject<DropPool>(
            "{'_min':2,'_max':2,'name':'crate','data':[{'name':'ammo','_weight':1},{'name':'hull','_weight':1},{'name':'nanites','_weight':98}]}");

        for (int i = 0; i < 20; i++)
        {
            List<DropData> two = pool.Roll();
            // With _min and _max both 2, every roll must give two different entries.
            Assert.Equal(2, two.Select(d => d.name).Distinct().Count());
        }
        // Counts of 0 and 5 both return all three entries; 5 is held to the pool's size.
        Assert.Equal(3, pool.Roll(0f, 0).Count);
        Assert.Equal(3, pool.Roll(0f, 5).Count);
        // With 0 the weights apply: nanites holds 98 of 100 weight, so about 196 of 200 rolls.
        // With 1 the draw is flat, so about 100 of 300.
        int heavy = Enumerable.Range(0, 200).Count(_ => pool.Roll(0f, 1)[0].name == "nanites");
        int flat = Enumerable.Range(0, 300).Count(_ => pool.Roll(1f, 1)[0].name == "nanites");
        Assert.InRange(heavy, 180, 200);
        Assert.InRange(flat, 70, 130);
    }

    [Fact]
    public void SettingTellsItsListenersOfEachNewValueAndOnUpdate()
    {
        var setting = new Setting<float>();
        var heard = new List<float>();
        setting.onChange.AddListener(heard.Add);

        // The listener hears the value once when it is assigned and again on Update.
        setting.val = 0.5f;
        setting.Update();
        Assert.Equal(new[] { 0.5f, 0.5f }, heard);
        Assert.Equal(0.5f, setting.val);
    }

    [Fact]
    public void AStarFindsTheShortestRoomPathAroundLockedRooms()
    {
        // a-b-c is 20 units long, while a-d-c runs about 18 + 18 = 36, so the straight row is the
        // shortest.
        Room a = Node(0f, 0f), b = Node(10f, 0f), c = Node(20f, 0f), d = Node(10f, 15f), lone = Node(50f, 50f);
        a.ConnectWith(b);
        b.ConnectWith(c);
        a.ConnectWith(d);
        d.ConnectWith(c);

        Assert.Equal(new Pathnode[] { a, b, c }, new AStarSearch(a, c).GetPath());
        b.zoneLocked = true;
        // With b locked the search goes round by d; passing false lets it take the locked room
        // again.
        Assert.Equal(new Pathnode[] { a, d, c }, new AStarSearch(a, c).GetPath());
        Assert.Equal(new Pathnode[] { a, b, c }, new AStarSearch(a, c, false).GetPath());
        // lone has no link, and a locked goal gives no path either, so both searches return an
        // empty path.
        Assert.Empty(new AStarSearch(a, lone).GetPath());
        c.zoneLocked = true;
        Assert.Empty(new AStarSearch(a, c).GetPath());
    }

    static Room Node(float x, float y)
    {
        Room room = new GameObject("Room").AddComponent<Room>();
        room.transform.position = new Vector3(x, y, 0f);
        return room;
    }
}
