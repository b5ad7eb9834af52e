/*
 * Drops from a pool named by DropPoolName and hands back the resulting GameObjects as a list.
 */
using System.Collections.Generic;
using strange.extensions.mediation.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;
using UnityEngine;

public interface IDropMgr
{
	List<GameObject> Drop (DropPoolName pool);
}
