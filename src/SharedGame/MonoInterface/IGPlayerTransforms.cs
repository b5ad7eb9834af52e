/*
 * Read-only access to TransformReader entries keyed by PlayerID.
 */
using System.Collections.Generic;
using strange.extensions.dispatcher.eventdispatcher.api;

public interface IGPlayerTransforms
{
    Dictionary<PlayerID,TransformReader> val {get;} // I: IDamager, IDamageable
}
