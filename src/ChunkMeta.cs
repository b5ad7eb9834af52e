/*
 * Empty strange View that makes Unity require a Collider on its GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ChunkMeta : strange.extensions.mediation.impl.View
{
}
