/*
 * Adds a random boost dodge to the behaviour used while a player is seen. Each tick the dodge
 * rolls, and on success it holds boost while thrusting along a random direction between the two
 * serialized vectors for a random time.
 */
using System.Collections.Generic;
using Fusion;
using strange.extensions.injector.api;
using UnityEngine;

public class AIDriver_Dodge : AIDriver {
	[SerializeField] private Vector3 _maxDirection;
	[SerializeField] private Vector3 _minDirection;
	[SerializeField] private float _dodgeChance = 0.1f;
	[SerializeField] private float _minDodgeDuration = 0.5f;
	[SerializeField] private float _maxDodgeDuration = 3f;
	[SerializeField] private float _dodgeFreq = 0.5f;
	[SerializeField] private float _dodgeWait = 2f;

	protected IQAction ActionDodge() {
		return (new QA_RndBtnAndInputForSeconds(
			_output.Thrust,
			_maxDirection,
			_minDirection,
			_output.StartBoost,
			_output.EndBoost,
			_dodgeChance,
			_dodgeFreq,
			_dodgeWait,
			_minDodgeDuration,
			_maxDodgeDuration,
			-1f
		));
	}

	protected override List<IQAction> SetupQVisible() {
		List<IQAction> list = base.SetupQVisible();

		// Appended last, so it sits at the front of the visible queue and runs before the seek and
		// fire actions. Its duration of -1 keeps it from timing out.
		list.Add(ActionDodge());

		return (list);
	}
}
