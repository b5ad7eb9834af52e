// Stand-in for the tree library compiled by Behave's editor (BLSL0): action and tree ids and the mob trees
using Behave.Runtime;

public static class BLSL0BehaveLibrary
{
    public enum ActionType
    {
        DebugAction, DebugField, Success, Failure, ClearBlackboard, RemoveField, HasField, IsFieldBool,
        PutFieldBool, PutFieldFloat, FieldFloatLessThan, IncreaseFieldFloatBy, IsPermBool, PutPermBool,
        InverseNormalizeHealthToField, IntervalSwitch, Wait, RandomWait, PollMobHit, PollPlayer, PollPlayerCone,
        CanSeePlayer, IsPlayerFiring, AlertFriends, SetAlert, ClearHits, HasPath, PathToTarget, NextPathToTarget,
        PathCompleted, ClearPath, SetTargetAsPlayer, SetTargetAsRandomPathnode, SetTargetAsRandomCover,
        TargetInAngle, TargetInYAngle, TargetDistanceGreaterThan, TargetVisible, WeaponTargetInAngle, EnginePause,
        StartBoosting, StopBoosting, ThrustForward, ThrustToTarget, ThrustAwayFromTarget, RotateToTarget,
        RotateYToTarget, RotateHullToTarget, RotateGunToTarget, RotateToNearestWall, RollHull, RollWeapon,
        StopRotating, StopThrusting, CollidedForward, HasCollidedPlayer, PreFire, StartShooting, StopShooting,
        CheckNearbyMobs, CheckNearbyMobsLessThan, GetNearestMobToHelp, DropMob, DropMobUp, DropMobInRadius,
        FlashLamp, ToggleShields, Invincible, SpawnEnemyPortal, ReactorSound, StopParticles, StartParticles,
        SpawnArmor, ReleaseArmor, GeneratorActivated, GatherGenerators, ActivateGenerators, GeneratorsDead,
        SpawnManualMobs, PortalManualMobs, DeadManualMobs, SpawnManualMobs2, PortalManualMobs2, ToggleSounds,
        PlayMobSound, Suicide, IsDead, AnimateDead, Splode, CleanUpDead, IsStunned, GetNearestWallTarget,
        PlaceOnWallTarget, WallTargetToTarget, MagnetWall, Shake, PersistShake, GatherSwarm, CohereSwarm,
        SeparateSwarm, SwarmDead
    }

    public enum TreeType
    {
        Ship,
        Ground,
        Turret,
        Swarm,
        Dropper,
        Boss,
        Portal,
        Driven,
        Reactor
    }

    public static Tree InstantiateTree(TreeType type, IAgent agent)
    {
        Node dying = Sel(Seq(A(ActionType.Wait, "dying", 1.5f), A(ActionType.Splode, "", 0.5f), A(ActionType.CleanUpDead)),
            A(ActionType.AnimateDead, "10", 5f));
        Node dead = Seq(A(ActionType.IsDead), A(ActionType.StopShooting), A(ActionType.StopThrusting), dying);
        Node bossDead = Seq(A(ActionType.IsDead), A(ActionType.DeadManualMobs, "", 200f), A(ActionType.PersistShake, "", 0f),
            A(ActionType.StopShooting), A(ActionType.StopThrusting),
            Sel(Seq(A(ActionType.Wait, "dying", 1.5f), A(ActionType.Splode, "", 0.5f), A(ActionType.CleanUpDead),
                    A(ActionType.ClearBlackboard)),
                A(ActionType.AnimateDead, "10", 5f)));
        Node stunned = Seq(A(ActionType.IsStunned, "stun"), A(ActionType.StopShooting), A(ActionType.StopThrusting),
            A(ActionType.StopRotating), Sel(Seq(A(ActionType.Wait, "stun", 1f), A(ActionType.RemoveField, "stun")),
                A(ActionType.Success)));
        Node root;
        switch (type)
        {
            case TreeType.Ground:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.IsPermBool, "placed", 0f), A(ActionType.PutPermBool, "placed", 1f),
                        A(ActionType.GetNearestWallTarget, "wall", 10f), A(ActionType.WallTargetToTarget, "wall,home"),
                        A(ActionType.PlaceOnWallTarget, "wall", 0.5f)),
                    Seq(A(ActionType.PollPlayer, "", 150f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target"), A(ActionType.RotateYToTarget, "target", 30f),
                        A(ActionType.MagnetWall, "target", 10f),
                        Sel(Seq(A(ActionType.TargetInYAngle, "target", 20f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting), A(ActionType.StopRotating),
                        A(ActionType.GetNearestWallTarget, "wall", 10f), A(ActionType.RotateToNearestWall, "wall", 45f),
                        A(ActionType.MagnetWall, "", 10f)));
                break;
            case TreeType.Turret:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayer, "", 250f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target", 0.1f), A(ActionType.RotateHullToTarget, "target", 1f),
                        A(ActionType.RotateGunToTarget, "target"),
                        Sel(Seq(A(ActionType.WeaponTargetInAngle, "target", 10f), A(ActionType.PreFire, "", 1f),
                                A(ActionType.StartShooting), A(ActionType.PlayMobSound, "", 2f)),
                            Seq(A(ActionType.PreFire, "", 0f), A(ActionType.StopShooting)))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting)));
                break;
            case TreeType.Swarm:
                root = Sel(dead,
                    Seq(A(ActionType.GatherSwarm, "", 30f), A(ActionType.CohereSwarm, "", 5f),
                        A(ActionType.SeparateSwarm, "", 3f), A(ActionType.PollPlayer, "", 200f),
                        A(ActionType.CanSeePlayer), A(ActionType.SetTargetAsPlayer, "target"),
                        A(ActionType.RotateToTarget, "target", 45f),
                        Sel(Seq(A(ActionType.SwarmDead, "", 1f), A(ActionType.ThrustForward, "", 50f),
                                Sel(A(ActionType.TargetDistanceGreaterThan, "target", 4f), A(ActionType.HasCollidedPlayer),
                                    A(ActionType.Suicide))),
                            A(ActionType.ThrustToTarget, "target", 30f)),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 10f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    A(ActionType.StopShooting));
                break;
            case TreeType.Dropper:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayer, "", 200f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target", 0.2f), A(ActionType.RotateToTarget, "target", 30f),
                        Sel(Seq(A(ActionType.TargetDistanceGreaterThan, "target", 50f), A(ActionType.ThrustToTarget, "target", 40f)),
                            A(ActionType.ThrustAwayFromTarget, "target", 40f)),
                        Sel(Seq(A(ActionType.RandomWait, "drop,1", 3f), A(ActionType.CheckNearbyMobsLessThan, "drone,6", 60f),
                                A(ActionType.PlayMobSound, "", 3f),
                                Sel(Seq(A(ActionType.PollMobHit, "hit"), A(ActionType.IsFieldBool, "hit", 1f),
                                        A(ActionType.DropMobInRadius, "Drone", 8f)),
                                    Seq(A(ActionType.IntervalSwitch, "drop", 5f), A(ActionType.DropMobUp, "0", 4f)),
                                    A(ActionType.DropMob, "Drone", 5f))),
                            A(ActionType.Success)),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 15f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting),
                        Sel(Seq(A(ActionType.GetNearestMobToHelp, "help", 60f), A(ActionType.HasField, "help")),
                            A(ActionType.SetTargetAsRandomCover, "help", 40f)),
                        A(ActionType.RotateToTarget, "help", 30f), A(ActionType.ThrustToTarget, "help", 20f)),
                    Seq(A(ActionType.StopThrusting), A(ActionType.StopRotating)));
                break;
            case TreeType.Boss:
                root = Sel(bossDead, stunned,
                    Seq(A(ActionType.IsPermBool, "armored", 0f), A(ActionType.PutPermBool, "armored", 1f),
                        A(ActionType.DebugAction, "Boss: armour, shields and generators"),
                        A(ActionType.Invincible, "", 1f), A(ActionType.ToggleShields, "", 1f),
                        A(ActionType.PutFieldFloat, "armorHeight", 8f), A(ActionType.PutFieldFloat, "armorRot", 0f),
                        A(ActionType.SpawnArmor, "armorHeight,armorRot", 3f), A(ActionType.PutFieldFloat, "armorRot", 120f),
                        A(ActionType.SpawnArmor, "armorHeight,armorRot", 3f), A(ActionType.PutFieldFloat, "armorRot", 240f),
                        A(ActionType.SpawnArmor, "armorHeight,armorRot", 3f), A(ActionType.DebugField, "armorRot"),
                        A(ActionType.GatherGenerators, "generators", 100f), A(ActionType.PortalManualMobs, "BossRoom", 20f),
                        A(ActionType.SpawnManualMobs, "BossRoom")),
                    Seq(A(ActionType.PollPlayer, "", 250f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target", 0.2f), A(ActionType.RotateToTarget, "target", 20f),
                        A(ActionType.InverseNormalizeHealthToField, "spin", 720f), A(ActionType.RollHull, "spin", 1f),
                        A(ActionType.RollWeapon, "spin", 2f), A(ActionType.ReactorSound, "spin", 720f),
                        A(ActionType.PersistShake, "", 0.1f), A(ActionType.IncreaseFieldFloatBy, "rage", 1f),
                        Sel(A(ActionType.FieldFloatLessThan, "rage", 60f), A(ActionType.IsFieldBool, "released", 1f),
                            Seq(A(ActionType.PutFieldBool, "released", 1f), A(ActionType.ReleaseArmor, "", 30f),
                                A(ActionType.ToggleShields, "", 0f), A(ActionType.ActivateGenerators, "generators", 1f),
                                A(ActionType.Shake, "2", 1f))),
                        Sel(Seq(A(ActionType.GeneratorsDead, "generators"), A(ActionType.Invincible, "", 0f)),
                            A(ActionType.Invincible, "", 1f)),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 20f), A(ActionType.FlashLamp), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting), A(ActionType.StopRotating)));
                break;
            case TreeType.Reactor:
                root = Sel(bossDead,
                    Seq(A(ActionType.PollPlayer, "", 250f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.InverseNormalizeHealthToField, "spin", 720f), A(ActionType.RollHull, "spin", 1f),
                        A(ActionType.ReactorSound, "spin", 720f), A(ActionType.PersistShake, "", 0.1f)),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopRotating)));
                break;
            case TreeType.Portal:
                root = Sel(dead,
                    Seq(A(ActionType.GeneratorActivated), A(ActionType.PollPlayer, "", 200f), A(ActionType.CanSeePlayer),
                        A(ActionType.SetAlert, "", 1f), A(ActionType.CheckNearbyMobs, "portal", 40f),
                        A(ActionType.SpawnEnemyPortal, "", 6f), A(ActionType.StartParticles, "EnemyPortal(Clone)", 20f),
                        A(ActionType.PortalManualMobs2, "BossRoom", 20f), A(ActionType.SpawnManualMobs2, "BossRoom", 3f)),
                    Seq(A(ActionType.GeneratorActivated), A(ActionType.CanSeePlayer)),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopParticles, "EnemyPortal(Clone)")));
                break;
            case TreeType.Driven:
                root = Sel(dead, stunned, Seq(A(ActionType.ToggleSounds, "", 1f), A(ActionType.EnginePause, "", 1f)));
                break;
            default:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayerCone, "120", 200f), A(ActionType.PollMobHit, "hit"),
                        Sel(A(ActionType.CanSeePlayer), A(ActionType.IsFieldBool, "hit", 1f)), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.AlertFriends, "", 150f), A(ActionType.SetTargetAsPlayer, "target", 0.2f),
                        A(ActionType.RotateToTarget, "target", 30f),
                        Sel(Seq(A(ActionType.TargetDistanceGreaterThan, "target", 40f), A(ActionType.ThrustToTarget, "target", 50f)),
                            A(ActionType.ThrustAwayFromTarget, "target", 50f)),
                        Sel(Seq(A(ActionType.IsPlayerFiring, "", 0.5f), A(ActionType.StartBoosting, "boost")),
                            A(ActionType.StopBoosting, "boost")),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 15f), A(ActionType.TargetVisible, "target"),
                                A(ActionType.PreFire, "", 1f), A(ActionType.StartShooting)),
                            Seq(A(ActionType.PreFire, "", 0f), A(ActionType.StopShooting)))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting), A(ActionType.ClearHits),
                        Sel(Seq(A(ActionType.HasPath), A(ActionType.PathCompleted, "", 10f), A(ActionType.ClearPath, "wander"),
                                A(ActionType.Failure)),
                            Seq(A(ActionType.HasPath), A(ActionType.NextPathToTarget, "wander")),
                            Seq(Sel(Seq(A(ActionType.HasField, "wander"), A(ActionType.TargetDistanceGreaterThan, "wander", 10f)),
                                    A(ActionType.SetTargetAsRandomPathnode, "wander", 60f)),
                                Sel(A(ActionType.PathToTarget, "wander"), A(ActionType.Success)))),
                        A(ActionType.RotateToTarget, "wander", 30f),
                        Sel(Seq(A(ActionType.CollidedForward, "", 3f), A(ActionType.StopThrusting)),
                            A(ActionType.ThrustToTarget, "wander", 20f))),
                    Seq(A(ActionType.StopThrusting), A(ActionType.StopRotating)));
                break;
        }
        return new Tree(agent, root);
    }

    private static Node A(ActionType type, string stringParameter = "", float floatParameter = 0f)
    {
        return new ActionNode((int)type, stringParameter, floatParameter, 0);
    }

    private static Node Seq(params Node[] children)
    {
        return new CompositeNode(true, children);
    }

    private static Node Sel(params Node[] children)
    {
        return new CompositeNode(false, children);
    }
}
