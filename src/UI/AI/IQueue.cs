/*
 * Base action for the queues. It tracks start, pause, finish and lifetime, and lets an action
 * place other actions around itself in its parent queue. The first Update calls OnStart, which
 * resumes, and OnEnd pauses and inserts the next action, if any, in front of this one.
 */
using UnityEngine;

using Fusion;

public class QAction : IQAction {
	// Members
	private bool _isStarted = false;
	protected bool _isFinished = false;
	protected bool _isBlocking = false;
	protected bool _isPaused = false;
	protected float _initLifetime;
	protected float _lifetime;
	protected IActionQ _parent;
	protected IQAction _next;
	protected bool _isTimed = true;
	protected int _lanes = 1;
	
	// Delegates
	public delegate void input(Vector3 v, float dT);
	public delegate void button(float dT);
	
	public QAction(float duration = 0, IQAction next = null, bool blocking = false, int myLanes = 1) {
		_next = next;
		_lifetime = _initLifetime = duration;
		_isBlocking = blocking;
		_lanes = myLanes;
	}

	public virtual void Update(float dT) {
		if(!_isStarted) {
			OnStart();
			_isStarted = true;
			// A negative lifetime at the first Update turns timing off, so the action never
			// finishes on its own.
			if(_lifetime < 0) {
				_isTimed = false;
			}
		}
		if(_isTimed) {
			// The finish check comes before the decrement, so an action lasts one Update past its
			// duration. With duration 0 and a step of 0.05, the first Update leaves -0.05 and the
			// second marks it finished.
			if(_lifetime < 0) {
				_isFinished = true;
			}
			_lifetime -= dT;
		}
	}

	public virtual void OnStart() {
		OnResume();
	}

	public virtual void OnEnd() {
		OnPause();
		if(_next != null) {
			InsertAhead(_next);
		}
	}

	/// <summary>
	/// The guard makes repeated calls do nothing, so OnPause runs only on an actual change; Resume
	/// works the same way.
	/// </summary>
	public void Pause() {
		if(!_isPaused) {
			_isPaused = true; 
			OnPause();
		}
	}

	public void Resume() {
		if(_isPaused) {
			_isPaused = false; 
			OnResume();
		}
	}

	protected virtual void OnPause() { }
	protected virtual void OnResume() { }

	public void SetQueue(IActionQ parent) {
		_parent = parent;
	}

	public virtual bool isFinished { 
		get { 
			return _isFinished;
		}
	}

	// Used for instance to force movement even with a non-blocking timed event
	public virtual bool isBlocking { 
		get {
			// A paused action never blocks, which lets the queue run the actions behind it.
			if(_isPaused) { return false; }
			return _isBlocking;
		}
	}

	public bool isPaused { 
		get { 
			return _isPaused;
		}
	}

	public int lanes { 
		get { 
			return _lanes;
		}
	}

	public virtual float lifetime { 
		get { 
			return _lifetime;
		}
	}

	/// <summary>
	/// Needs a parent set through SetQueue first.
	/// </summary>
	protected void InsertAhead(IQAction qa) {
		_parent.InsertAhead(this, qa);
	}
	protected void InsertBehind(IQAction qa) {
		_parent.InsertBehind(this, qa);
	}

	public virtual IQAction Clone() {
		throw new System.NotImplementedException("Cannot clone base class");
	}
}
