/*
 * An ordered queue of actions that is itself an action, so queues can nest. The end of the list is
 * the front. Update walks from the end backward, updating each unpaused action, removing finished
 * ones and stopping after the first blocking one, so actions behind a blocking action wait. Every
 * way of adding an action sets its parent, so it can later insert actions around itself.
 */
using UnityEngine;
using System.Collections.Generic;

using Fusion;

public class ActionQ : QAction, IActionQ {
	private List<IQAction> actions = new List<IQAction>();
	private bool hasStarted = false;
	public ActionQ() : base(0, null, true) {}
	public ActionQ(bool blocking, IQAction next = null, int myLanes = 1) : base(0, next, blocking, myLanes) {}

	public override void Update(float dT) {
		if(isPaused) { Debug.Log("PAUSED"); }
		hasStarted = true;
		// Iterate list backwards
		for(int i=actions.Count-1; i>=0; i--) {
			IQAction q = actions[i];
			if(!q.isPaused) {
				q.Update(dT);
				if(q.isFinished) {
					// Remove calls OnEnd first, which may insert the action's follow-up ahead of
					// it before the action leaves the list.
					Remove(q);
				} else if(q.isBlocking) { break; }
			} else if(q.isBlocking) {
				break;
			}
		}
	}

	public void PushFront(IQAction qa) {
		actions.Add(qa);
		qa.SetQueue(this);
	}

	public void PushBack(IQAction qa) {
		// Index 0 is the back, so an action added here runs after all the others.
		actions.Insert(0, qa);
		qa.SetQueue(this);
	}

	public void InsertAhead(IQAction marker, IQAction inserted) {
		// The new action goes at the index after the marker, just in front of it. A marker that is
		// not in the list gives index 0, the back.
		actions.Insert(actions.IndexOf(marker)+1, inserted);
		inserted.SetQueue(this);
	}

	public void InsertBehind(IQAction marker, IQAction inserted) {
		// The new action takes the marker's index and pushes the marker forward, so it sits just
		// behind it. A missing marker also gives index 0.
		actions.Insert(Mathf.Max(actions.IndexOf(marker), 0), inserted);
		inserted.SetQueue(this);
	}

	public bool isEmpty { 
		get { 
			return actions.Count == 0;
		}
	}

	public override bool isFinished { 
		get { 
			// An empty queue counts as finished only after its first Update.
			return (hasStarted &&isEmpty);
		}
	}

	protected void Remove(IQAction qa) {
		qa.OnEnd();
		actions.Remove(qa);
	}

	protected override void OnPause() {
		base.OnPause();
		foreach(IQAction qa in actions) {
			qa.Pause();
		}
	}

	protected override void OnResume() {
		base.OnResume();
		foreach(IQAction qa in actions) {
			qa.Resume();
		}
	}

	/// <summary>
	/// Children are cloned in order, so their order is kept; the copy itself is built with the
	/// default constructor's settings.
	/// </summary>
	public override IQAction Clone() {
		ActionQ clone = new ActionQ();

		foreach(IQAction qa in actions) {
			clone.PushFront(qa.Clone());
		}

		return(clone);
	}
}
