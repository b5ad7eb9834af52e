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
        Swarm
    }

    public static Tree InstantiateTree(TreeType type, IAgent agent)
    {
        Node dead = Seq(A(ActionType.IsDead), A(ActionType.StopShooting), A(ActionType.StopThrusting),
            Sel(Seq(A(ActionType.Wait, "dying", 1.5f), A(ActionType.Splode, "", 0.5f), A(ActionType.CleanUpDead)),
                A(ActionType.AnimateDead, "10", 5f)));
        Node stunned = Seq(A(ActionType.IsStunned, "stun"), A(ActionType.StopShooting), A(ActionType.StopThrusting),
            A(ActionType.StopRotating), Sel(Seq(A(ActionType.Wait, "stun", 1f), A(ActionType.RemoveField, "stun")),
                A(ActionType.Success)));
        Node root;
        switch (type)
        {
            case TreeType.Ground:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayer, "", 150f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target"), A(ActionType.RotateYToTarget, "target", 30f),
                        A(ActionType.MagnetWall, "target", 10f),
                        Sel(Seq(A(ActionType.TargetInYAngle, "target", 20f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting), A(ActionType.StopRotating),
                        A(ActionType.MagnetWall, "", 10f)));
                break;
            case TreeType.Turret:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayer, "", 250f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.SetTargetAsPlayer, "target", 0.1f), A(ActionType.RotateHullToTarget, "target", 1f),
                        A(ActionType.RotateGunToTarget, "target"),
                        Sel(Seq(A(ActionType.WeaponTargetInAngle, "target", 10f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting)));
                break;
            case TreeType.Swarm:
                root = Sel(dead,
                    Seq(A(ActionType.GatherSwarm, "", 30f), A(ActionType.CohereSwarm, "", 5f),
                        A(ActionType.SeparateSwarm, "", 3f), A(ActionType.PollPlayer, "", 200f),
                        A(ActionType.CanSeePlayer), A(ActionType.SetTargetAsPlayer, "target"),
                        A(ActionType.RotateToTarget, "target", 45f), A(ActionType.ThrustToTarget, "target", 30f),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 10f), A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    A(ActionType.StopShooting));
                break;
            default:
                root = Sel(dead, stunned,
                    Seq(A(ActionType.PollPlayer, "", 200f), A(ActionType.CanSeePlayer), A(ActionType.SetAlert, "", 1f),
                        A(ActionType.AlertFriends, "", 150f), A(ActionType.SetTargetAsPlayer, "target", 0.2f),
                        A(ActionType.RotateToTarget, "target", 30f),
                        Sel(Seq(A(ActionType.TargetDistanceGreaterThan, "target", 40f), A(ActionType.ThrustToTarget, "target", 50f)),
                            A(ActionType.ThrustAwayFromTarget, "target", 50f)),
                        Sel(Seq(A(ActionType.TargetInAngle, "target", 15f), A(ActionType.TargetVisible, "target"),
                                A(ActionType.StartShooting)),
                            A(ActionType.StopShooting))),
                    Seq(A(ActionType.SetAlert), A(ActionType.StopShooting),
                        Sel(Seq(A(ActionType.HasField, "wander"), A(ActionType.TargetDistanceGreaterThan, "wander", 10f)),
                            A(ActionType.SetTargetAsRandomPathnode, "wander", 60f)),
                        A(ActionType.RotateToTarget, "wander", 30f), A(ActionType.ThrustToTarget, "wander", 20f)),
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
