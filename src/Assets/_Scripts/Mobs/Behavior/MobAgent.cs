/*
 * Drives one mob with a Behave behaviour tree. Init stores the AI interface, builds the tree for
 * treeType, binds each action ID the tree supports to a new AgentAction that shares this agent's
 * blackboard and AI interface, then starts the TreeTick coroutine. That coroutine ticks the tree
 * more often as the player gets closer, and resets it whenever a tick ends in Success or Failure.
 * IDs the tree ticks on the agent itself arrive in Tick, which logs them and fails.
 */
using UnityEngine;
using Behave.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;

public class MobAgent : MonoBehaviour, IAgent, IAgentView
{
	public MobPoolName[] reinforcements;
	/// <summary>
	/// The frequency pair is the clamp applied in TreeTick, and the distance pair is where
	/// interpolation happens. A mob at minDistance or closer ticks at maxFrequency, and one at
	/// maxDistance or farther ticks at minFrequency.
	/// </summary>
	public float minFrequency = 1f;            // Min number of times per second to change properties
	public float maxFrequency = 20f;           // Max number of times per second to change properties
	public float minDistance = 100f;           // Min distance to vary properties from the observer
	public float maxDistance = 300f;           // Max distance to vary properties from the observer

	/// <summary>
	/// Chooses which tree BLSL0BehaveLibrary.InstantiateTree builds in Init, so it must be set
	/// before Init runs.
	/// </summary>
	public BLSL0BehaveLibrary.TreeType treeType;
	public IAIInterface aiInterface;
	/// <summary>
	/// Stays null until Init, and TreeTick, MapAction and ActionSupported all assume it exists.
	/// </summary>
	public Behave.Runtime.Tree tree;

	/// <summary>
	/// Each agent has its own blackboard, and every mapped action gets this one. Values one action
	/// stores are seen by the other actions of this mob but not by other mobs.
	/// </summary>
	private Blackboard blackboard = new Blackboard();

	/// <summary>
	/// Because this is static, the switch is shared by all agents. When true, MapAction logs each
	/// action it maps.
	/// </summary>
	private static bool mapDebug = false;
	/// <summary>
	/// Runs as a coroutine started by Init. It loops while the application is playing, or until
	/// Unity stops coroutines on this component.
	/// </summary>
	private IEnumerator TreeTick()
	{
		//randomize the initial action to keep things from aggregating
		yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));

		while (Application.isPlaying)
		{
			//Calculate how fast we want to tick (based on distance from the player)
			float dist = Vector3.Distance(aiInterface.transform.position, aiInterface.playerPos);
			// The rate falls off linearly with distance. With the defaults (1 to 20 per second
			// over 100 to 300 units), dist 200 gives 1 + (1 - 100/200) * 19 = 10.5. Dist 50 gives
			// 24.75, which the clamp cuts to 20, and dist 400 gives -8.5, which it raises to 1.
			float frequency = minFrequency + (1f - (dist - minDistance) / (maxDistance - minDistance)) * (maxFrequency - minFrequency);

			//Clamp the frequency to the min/max
			frequency = Mathf.Min(Mathf.Max(minFrequency, frequency), maxFrequency);

			//Tick the mob action tree, reset if necessary
			if (tree.Tick() != BehaveResult.Running)
			{
				// A result other than Running means the tree has finished. Resetting lets the next
				// tick start again from the root rather than from the finished state.
				tree.Reset();
			}

			//Wait until we want to tick again
			yield return TELDANEX.Wait.GetWaitForSeconds(1f / frequency);
		}

		yield break;
	}

	/// <summary>
	/// Binds one library action ID to a fresh instance of agentActionType. The type needs a
	/// parameterless constructor and must derive from AgentAction, or CreateInstance or the cast
	/// throws. Tree and aiInterface must already be set, which is why Init assigns both first. IDs
	/// the tree does not list are skipped, so no instance is made for them.
	/// </summary>
	private void MapAction(BLSL0BehaveLibrary.ActionType actionType, Type agentActionType)
	{
		//map the action only if the tree supports it
		if (ActionSupported(actionType))
		{
			if (mapDebug)
			{
				Debug.Log("Mapping ActionType: " + actionType.ToString() + "(" + (int)actionType + ")");
			}

			//Create the action
			AgentAction agentAction = (AgentAction)Activator.CreateInstance(agentActionType);

			//Give the action the interface to do it's thing
			agentAction.aiInterface = this.aiInterface;

			//Give the action the mob's blackboard
			agentAction.blackboard = this.blackboard;

			// The tree receives the action through its IActionClass interface and stores it under
			// the action's integer ID.
			IActionClass actionClass = agentAction as IActionClass;

			//Map it in the tree
			tree.SetForwards((int)actionType, actionClass);
		}
	}

	/// <summary>
	/// Scans the tree's supported IDs one by one against the enum's integer value. An empty list
	/// gives false.
	/// </summary>
	private bool ActionSupported(BLSL0BehaveLibrary.ActionType actionType)
	{
		foreach (int id in this.tree.SupportedActions)
		{
			if (id == (int)actionType)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// The order inside matters. MapAction reads tree and copies aiInterface, so both are set
	/// first, and ticking starts only after every action is mapped.
	/// </summary>
	public void Init(IAIInterface aiInterface)
	{
		this.aiInterface = aiInterface;

		//Create the action tree for this mob using the defined tree type
		tree = BLSL0BehaveLibrary.InstantiateTree(treeType, this);

		//Set all the proper forward mappings in the tree to our defined AgentAction classes
		MapAction(BLSL0BehaveLibrary.ActionType.DebugAction, typeof(DebugAction));
		// Each call pairs an enum entry with the class of the same name. A new action needs both a
		// line here and support in the tree, because unsupported IDs are skipped.
		MapAction(BLSL0BehaveLibrary.ActionType.DebugField, typeof(DebugField));
		MapAction(BLSL0BehaveLibrary.ActionType.Success, typeof(Success));
		MapAction(BLSL0BehaveLibrary.ActionType.Failure, typeof(Failure));
		MapAction(BLSL0BehaveLibrary.ActionType.ClearBlackboard, typeof(ClearBlackboard));
		MapAction(BLSL0BehaveLibrary.ActionType.RemoveField, typeof(RemoveField));
		MapAction(BLSL0BehaveLibrary.ActionType.HasField, typeof(HasField));
		MapAction(BLSL0BehaveLibrary.ActionType.IsFieldBool, typeof(IsFieldBool));
		MapAction(BLSL0BehaveLibrary.ActionType.PutFieldBool, typeof(PutFieldBool));
		MapAction(BLSL0BehaveLibrary.ActionType.PutFieldFloat, typeof(PutFieldFloat));
		MapAction(BLSL0BehaveLibrary.ActionType.FieldFloatLessThan, typeof(FieldFloatLessThan));
		MapAction(BLSL0BehaveLibrary.ActionType.IncreaseFieldFloatBy, typeof(IncreaseFieldFloatBy));
		MapAction(BLSL0BehaveLibrary.ActionType.IsPermBool, typeof(IsPermBool));
		MapAction(BLSL0BehaveLibrary.ActionType.PutPermBool, typeof(PutPermBool));
		MapAction(BLSL0BehaveLibrary.ActionType.InverseNormalizeHealthToField, typeof(InverseNormalizeHealthToField));
		MapAction(BLSL0BehaveLibrary.ActionType.IntervalSwitch, typeof(IntervalSwitch));
		MapAction(BLSL0BehaveLibrary.ActionType.Wait, typeof(Wait));
		MapAction(BLSL0BehaveLibrary.ActionType.RandomWait, typeof(RandomWait));
		MapAction(BLSL0BehaveLibrary.ActionType.PollMobHit, typeof(PollMobHit));
		MapAction(BLSL0BehaveLibrary.ActionType.PollPlayer, typeof(PollPlayer));
		MapAction(BLSL0BehaveLibrary.ActionType.PollPlayerCone, typeof(PollPlayerCone));
		MapAction(BLSL0BehaveLibrary.ActionType.CanSeePlayer, typeof(CanSeePlayer));
		MapAction(BLSL0BehaveLibrary.ActionType.IsPlayerFiring, typeof(IsPlayerFiring));
		MapAction(BLSL0BehaveLibrary.ActionType.AlertFriends, typeof(AlertFriends));
		MapAction(BLSL0BehaveLibrary.ActionType.SetAlert, typeof(SetAlert));
		MapAction(BLSL0BehaveLibrary.ActionType.ClearHits, typeof(ClearHits));
		MapAction(BLSL0BehaveLibrary.ActionType.HasPath, typeof(HasPath));
		MapAction(BLSL0BehaveLibrary.ActionType.PathToTarget, typeof(PathToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.NextPathToTarget, typeof(NextPathToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.PathCompleted, typeof(PathCompleted));
		MapAction(BLSL0BehaveLibrary.ActionType.ClearPath, typeof(ClearPath));
		MapAction(BLSL0BehaveLibrary.ActionType.SetTargetAsPlayer, typeof(SetTargetAsPlayer));
		MapAction(BLSL0BehaveLibrary.ActionType.SetTargetAsRandomPathnode, typeof(SetTargetAsRandomPathnode));
		MapAction(BLSL0BehaveLibrary.ActionType.SetTargetAsRandomCover, typeof(SetTargetAsRandomCover));
		MapAction(BLSL0BehaveLibrary.ActionType.TargetInAngle, typeof(TargetInAngle));
		MapAction(BLSL0BehaveLibrary.ActionType.TargetInYAngle, typeof(TargetInYAngle));
		MapAction(BLSL0BehaveLibrary.ActionType.TargetDistanceGreaterThan, typeof(TargetDistanceGreaterThan));
		MapAction(BLSL0BehaveLibrary.ActionType.TargetVisible, typeof(TargetVisible));
		MapAction(BLSL0BehaveLibrary.ActionType.WeaponTargetInAngle, typeof(WeaponTargetInAngle));
		MapAction(BLSL0BehaveLibrary.ActionType.EnginePause, typeof(EnginePause));
		MapAction(BLSL0BehaveLibrary.ActionType.StartBoosting, typeof(StartBoosting));
		MapAction(BLSL0BehaveLibrary.ActionType.StopBoosting, typeof(StopBoosting));
		MapAction(BLSL0BehaveLibrary.ActionType.ThrustForward, typeof(ThrustForward));
		MapAction(BLSL0BehaveLibrary.ActionType.ThrustToTarget, typeof(ThrustToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.ThrustAwayFromTarget, typeof(ThrustAwayFromTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.RotateToTarget, typeof(RotateToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.RotateYToTarget, typeof(RotateYToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.RotateHullToTarget, typeof(RotateHullToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.RotateGunToTarget, typeof(RotateGunToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.RotateToNearestWall, typeof(RotateToNearestWall));
		MapAction(BLSL0BehaveLibrary.ActionType.RollHull, typeof(RollHull));
		MapAction(BLSL0BehaveLibrary.ActionType.RollWeapon, typeof(RollWeapon));
		MapAction(BLSL0BehaveLibrary.ActionType.StopRotating, typeof(StopRotating));
		MapAction(BLSL0BehaveLibrary.ActionType.StopThrusting, typeof(StopThrusting));
		MapAction(BLSL0BehaveLibrary.ActionType.CollidedForward, typeof(CollidedForward));
		MapAction(BLSL0BehaveLibrary.ActionType.HasCollidedPlayer, typeof(HasCollidedPlayer));
		MapAction(BLSL0BehaveLibrary.ActionType.PreFire, typeof(PreFire));
		MapAction(BLSL0BehaveLibrary.ActionType.StartShooting, typeof(StartShooting));
		MapAction(BLSL0BehaveLibrary.ActionType.StopShooting, typeof(StopShooting));
		MapAction(BLSL0BehaveLibrary.ActionType.CheckNearbyMobs, typeof(CheckNearbyMobs));
		MapAction(BLSL0BehaveLibrary.ActionType.CheckNearbyMobsLessThan, typeof(CheckNearbyMobsLessThan));
		MapAction(BLSL0BehaveLibrary.ActionType.GetNearestMobToHelp, typeof(GetNearestMobToHelp));
		MapAction(BLSL0BehaveLibrary.ActionType.DropMob, typeof(DropMob));
		MapAction(BLSL0BehaveLibrary.ActionType.DropMobUp, typeof(DropMobUp));
		MapAction(BLSL0BehaveLibrary.ActionType.DropMobInRadius, typeof(DropMobInRadius));
		MapAction(BLSL0BehaveLibrary.ActionType.FlashLamp, typeof(FlashLamp));
		MapAction(BLSL0BehaveLibrary.ActionType.ToggleShields, typeof(ToggleShields));
		MapAction(BLSL0BehaveLibrary.ActionType.Invincible, typeof(Invincible));
		MapAction(BLSL0BehaveLibrary.ActionType.SpawnEnemyPortal, typeof(SpawnEnemyPortal));
		MapAction(BLSL0BehaveLibrary.ActionType.ReactorSound, typeof(ReactorSound));
		MapAction(BLSL0BehaveLibrary.ActionType.StopParticles, typeof(StopParticles));
		MapAction(BLSL0BehaveLibrary.ActionType.StartParticles, typeof(StartParticles));
		MapAction(BLSL0BehaveLibrary.ActionType.SpawnArmor, typeof(SpawnArmor));
		MapAction(BLSL0BehaveLibrary.ActionType.ReleaseArmor, typeof(ReleaseArmor));
		MapAction(BLSL0BehaveLibrary.ActionType.GeneratorActivated, typeof(GeneratorActivated));
		MapAction(BLSL0BehaveLibrary.ActionType.GatherGenerators, typeof(GatherGenerators));
		MapAction(BLSL0BehaveLibrary.ActionType.ActivateGenerators, typeof(ActivateGenerators));
		MapAction(BLSL0BehaveLibrary.ActionType.GeneratorsDead, typeof(GeneratorsDead));
		MapAction(BLSL0BehaveLibrary.ActionType.SpawnManualMobs, typeof(SpawnManualMobs));
		MapAction(BLSL0BehaveLibrary.ActionType.PortalManualMobs, typeof(PortalManualMobs));
		MapAction(BLSL0BehaveLibrary.ActionType.DeadManualMobs, typeof(DeadManualMobs));
		MapAction(BLSL0BehaveLibrary.ActionType.SpawnManualMobs2, typeof(SpawnManualMobs2));
		MapAction(BLSL0BehaveLibrary.ActionType.PortalManualMobs2, typeof(PortalManualMobs2));
		MapAction(BLSL0BehaveLibrary.ActionType.ToggleSounds, typeof(ToggleSounds));
		MapAction(BLSL0BehaveLibrary.ActionType.PlayMobSound, typeof(PlayMobSound));
		MapAction(BLSL0BehaveLibrary.ActionType.Suicide, typeof(Suicide));
		MapAction(BLSL0BehaveLibrary.ActionType.IsDead, typeof(IsDead));
		MapAction(BLSL0BehaveLibrary.ActionType.AnimateDead, typeof(AnimateDead));
		MapAction(BLSL0BehaveLibrary.ActionType.Splode, typeof(Splode));
		MapAction(BLSL0BehaveLibrary.ActionType.CleanUpDead, typeof(CleanUpDead));
		MapAction(BLSL0BehaveLibrary.ActionType.IsStunned, typeof(IsStunned));
		MapAction(BLSL0BehaveLibrary.ActionType.GetNearestWallTarget, typeof(GetNearestWallTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.PlaceOnWallTarget, typeof(PlaceOnWallTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.WallTargetToTarget, typeof(WallTargetToTarget));
		MapAction(BLSL0BehaveLibrary.ActionType.MagnetWall, typeof(MagnetWall));
		MapAction(BLSL0BehaveLibrary.ActionType.Shake, typeof(Shake));
		MapAction(BLSL0BehaveLibrary.ActionType.PersistShake, typeof(PersistShake));
		MapAction(BLSL0BehaveLibrary.ActionType.GatherSwarm, typeof(GatherSwarm));
		MapAction(BLSL0BehaveLibrary.ActionType.CohereSwarm, typeof(CohereSwarm));
		MapAction(BLSL0BehaveLibrary.ActionType.SeparateSwarm, typeof(SeparateSwarm));
		MapAction(BLSL0BehaveLibrary.ActionType.SwarmDead, typeof(SwarmDead));
		// Logging is switched off for every agent initialised after this one.
		mapDebug = false;

		//Start ticking the tree
		StartCoroutine(TreeTick());
	}

	/// <summary>
	/// The tree calls this for an action it ticks on the agent itself. The ID is cast back to
	/// ActionType only for the log message, and the result is always Failure.
	/// </summary>
	public BehaveResult Tick(Behave.Runtime.Tree sender)
	{
		Debug.Log("Action not implemented:" + (BLSL0BehaveLibrary.ActionType)sender.ActiveID);

		return BehaveResult.Failure;
	}

	/// <summary>
	/// There is nothing to reset, since the agent keeps no per-action state of its own.
	/// </summary>
	public void Reset(Behave.Runtime.Tree sender)
	{
	}

	/// <summary>
	/// Picks the first candidate, so priority follows the order in which the tree passes the IDs. A
	/// null or empty list gives 0.
	/// </summary>
	public int SelectTopPriority(Behave.Runtime.Tree sender, params int[] IDs)
	{
		return (IDs != null && IDs.Length > 0) ? IDs[0] : 0;
	}
}
