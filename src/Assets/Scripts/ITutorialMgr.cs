/*
 * Tutorial contract: stage activation with delay defaulting to -1, a signal, and Skip.
 */
using strange.extensions.signal.impl;

public interface ITutorialMgr {
	bool tutorial { get; }
	Signal<TutorialStage, bool> onActivateStage { get; }
	void ActivateStage (bool on, TutorialStage stage, float delay = -1);
	void Skip ();
}
