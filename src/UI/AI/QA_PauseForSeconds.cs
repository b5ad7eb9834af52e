/*
 * An always-blocking action that does nothing except hold back every action behind it in the queue
 * for its duration.
 */
using UnityEngine;

using Fusion;

public class QA_PauseForSeconds : QAction {

	public QA_PauseForSeconds(float duration = 0, 
							IQAction next = null, int myLanes = 1) 
						: base(duration, next, true, myLanes) {}

}
