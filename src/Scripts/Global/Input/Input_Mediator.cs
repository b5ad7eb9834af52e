/*
 * Links the input view's update signals to player one's input reader. Fixed updates trigger game
 * input reading, and per-frame updates trigger UI input reading. Both pass on the step length and
 * clock times carried by the view's UpdateTime. Its dependencies, including readers and controller
 * managers keyed by PlayerID, come through property injection.
 */
using UnityEngine;

using strange.extensions.mediation.impl;

public class Input_Mediator : Mediator
{
	[Inject]
	public ITime time
	{
		get;
		set;
	}

	[Inject]
	public IInput_Model model
	{
		get;
		set;
	}

	[Inject]
	public Input_View view
	{
		get;
		set;
	}

	[Inject(PlayerID.ONE)]
	public IInputReader inputP1
	{
		get;
		set;
	}

	[Inject(PlayerID.TWO)]
	public IInputReader inputP2
	{
		get;
		set;
	}

	[Inject(PlayerID.THREE)]
	public IInputReader inputP3
	{
		get;
		set;
	}

	[Inject(PlayerID.FOUR)]
	public IInputReader inputP4
	{
		get;
		set;
	}

	[Inject(PlayerID.ONE)]
	public IPlayerCtrlMgr pcm1
	{
		get;
		set;
	}

	[Inject(PlayerID.TWO)]
	public IPlayerCtrlMgr pcm2
	{
		get;
		set;
	}

	[Inject(PlayerID.THREE)]
	public IPlayerCtrlMgr pcm3
	{
		get;
		set;
	}

	[Inject(PlayerID.FOUR)]
	public IPlayerCtrlMgr pcm4
	{
		get;
		set;
	}

	public override void OnRegister()
	{
		base.OnRegister();
		view.onFixedUpdate.AddListener(OnFixedUpdate);
		view.onUpdate.AddListener(OnUpdate);
	}

	/// <summary>
	/// Removes the same listeners that OnRegister added, so the view stops calling into this
	/// mediator once it is removed.
	/// </summary>
	public override void OnRemove()
	{
		base.OnRemove();
		view.onFixedUpdate.RemoveListener(OnFixedUpdate);
		view.onUpdate.RemoveListener(OnUpdate);
	}

	private void OnFixedUpdate(UpdateTime uT)
	{
		inputP1.ReadInputGame(uT.dT, uT.time, uT.uTime);
	}

	private void OnUpdate(UpdateTime uT)
	{
		inputP1.ReadInputUI(uT.dT, uT.time, uT.uTime);
	}
}
