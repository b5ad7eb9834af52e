/*
 * Rolls names from a named pool, bounded by minimum and maximum type counts, an instance count and
 * a flatness value.
 */
using System.Collections.Generic;
using strange.extensions.mediation.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;
using UnityEngine;

public interface IMobPoolMgr
{
	List<string> Roll (MobPoolName pool, int minTypes, int maxTypes, int instances, float flatness);
}
