/*
 * Builds one cluster of connected rooms as Unity-style iterators that yield null between steps, so
 * the caller can spread the work across frames. GenerateCluster creates a "cluster" GameObject
 * under the world, creates a CorridorGen and drives AddRoomToCluster. AddRoomToCluster recurses
 * depth-first through room exits: it picks a prefab, places it, rejects it on overlap, and adds
 * flanges, links and doors. Exits that end up with no room are collected in cluster.unusedExits.
 * GenerateClusterLoops must run after GenerateCluster, because it reads that list and the
 * corridorGen field set there. Results come back through Boxed objects, since iterators cannot
 * return values.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class ClusterGen {
	private BiomeSettings biomeSettings;
	private SUBGEN2Config subgenConfig;
	/// <summary>
	/// Stays null until GenerateCluster has passed its first yield; GenerateClusterLoops
	/// dereferences it without a check.
	/// </summary>
	private CorridorGen corridorGen;
	private BiomeGen biomeGen;
	private SUBGEN2 subgen;

	public ClusterGen(BiomeSettings biomeSettings, SUBGEN2Config subgenConfig, BiomeGen biomeGen, SUBGEN2 subgen) {
		this.biomeSettings = biomeSettings;
		this.subgenConfig = subgenConfig;
		this.biomeGen = biomeGen;
		this.subgen = subgen;
	}

	/// <summary>
	/// position is the world position of the first room, and otherClusterExit, when not null, is an
	/// exit the first room is turned to face. clusterReturn.otherValue is set only once the whole
	/// enumeration has finished.
	/// </summary>
	public IEnumerator GenerateCluster(Vector3 position, RoomExit otherClusterExit, Boxed clusterReturn) {
		GameObject clusterObject = new GameObject("cluster");
		clusterObject.transform.parent = SUBGEN2.GET.world.transform;
		clusterObject.transform.position = position;
		Cluster cluster = clusterObject.AddComponent<Cluster>();
		yield return null;
		corridorGen = new CorridorGen(biomeSettings, subgenConfig, biomeGen);
		yield return null;

		// Root call with no parent exit, level 0, no forcing and sub-rooms enabled; the Boxed it
		// receives is not read afterwards.
		var addRoomEnumerator = AddRoomToCluster(null, biomeSettings.targetClusterSize, 0, position, otherClusterExit, cluster, false, true, null, new Boxed());
		// The nested iterator is pumped by hand and each value is re-yielded, so the whole
		// recursion runs under the caller's single enumeration.
		while(addRoomEnumerator.MoveNext()) {
			yield return addRoomEnumerator.Current;
		}
		yield return null;
		clusterReturn.otherValue = cluster;
	}

	/// <summary>
	/// Makes at most clusterLoopNumIterations attempts to join a random unused exit to a nearby one
	/// with a corridor, and stops early once fewer than two unused exits remain.
	/// </summary>
	public IEnumerator GenerateClusterLoops(Cluster cluster) {
		int numClusterLoopIterations = biomeSettings.clusterLoopNumIterations;
		for(int i = 0; i < numClusterLoopIterations; i++) {
			if(cluster.unusedExits.Count < 2) break;
			RoomExit start = cluster.unusedExits[Rand.R(0, cluster.unusedExits.Count)];
			List<RoomExit> nearbyUnusedExits = new List<RoomExit>();
			yield return null;
			foreach(RoomExit exit in cluster.unusedExits) {
				float dist = Vector3.Distance(start.exit.transform.position, exit.exit.transform.position);
				yield return null;
				// A candidate must be a different exit on a different room, within the range (min,
				// max]; with min 5 and max 20, an exit exactly 5 away is rejected and one exactly
				// 20 away is accepted.
				if(start != exit && dist <= biomeSettings.clusterLoopMaxLength && dist > biomeSettings.clusterLoopMinLength && exit.room != start.room) {
					nearbyUnusedExits.Add(exit);
					yield return null;
				}
			}
			if(nearbyUnusedExits.Count > 0) {
				RoomExit end = nearbyUnusedExits[Rand.R(0, nearbyUnusedExits.Count)];
				yield return null;
				Boxed boxedBool = new Boxed();
				var genEnumerator = corridorGen.Generate(start, end, cluster.gameObject, boxedBool);
				while(genEnumerator.MoveNext()) {
					yield return genEnumerator.Current;
				}
				// Both exits are consumed only when CorridorGen reports success through boxedBool;
				// otherwise they stay in the list for later iterations.
				if(start.room != end.room && boxedBool.boolValue) {
					yield return null;
					cluster.unusedExits.Remove(start);
					cluster.unusedExits.Remove(end);
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// parentExit null means the cluster's first room. force bypasses the size, depth and biome
	/// room limits and suppresses the door. gameObjectReturn is shared with every nested call, so
	/// the outermost call writes it last, with its own room, its container or null.
	/// </summary>
	public IEnumerator AddRoomToCluster(RoomExit parentExit, int maxClusterSize, int level, Vector3 position, RoomExit otherClusterExit, Cluster cluster, bool force, bool addSubRooms, GameObject roomPrefabOverride, Boxed gameObjectReturn) {
		bool unusedExit = false;
		GameObject roomAdded = null;
		yield return null;
		Room parentRoom = null;
		if(parentExit != null) {
			parentRoom = parentExit.room;
			// Removes the "(Clone)" suffix that instantiation adds, so the name compares equal to
			// prefab names in the reroll loops below.
			parentRoom.name = parentRoom.name.Replace("(Clone)", string.Empty);
			yield return null;
		}
		if(force || (cluster.rooms.Count < maxClusterSize && level < biomeSettings.targetClusterNumLevels && biomeGen.GetNumRooms() < biomeSettings.targetNumRoomsMax)) {
			yield return null;
			GameObject roomPrefab = biomeSettings.rooms[Rand.R(0, biomeSettings.rooms.Length)];
			yield return null;
			// Rerolls until the prefab name differs from the parent room's name, so the same room
			// never follows itself directly.
			while(cluster.rooms.Count > 0 && roomPrefab.name == parentRoom.name) {
				roomPrefab = biomeSettings.rooms[Rand.R(0, biomeSettings.rooms.Length)];
				yield return null;
			}
			while(cluster.rooms.Count > 0 && (parentRoom.isClusterCorridor && roomPrefab.name == parentRoom.name)) {
				roomPrefab = biomeSettings.rooms[Rand.R(0, biomeSettings.rooms.Length)];
				yield return null;
			}
			// Rerolls while the name has already been used anywhere by subgen. There are at most
			// config.usedRoomCheckIterations + 1 rerolls, after which a repeated name is accepted.
			int usedRoomCheckIterations = 0;
			while(subgen.usedRoomNames.Contains(roomPrefab.name)) {
				yield return null;
				roomPrefab = biomeSettings.rooms[Rand.R(0, biomeSettings.rooms.Length)];
				yield return null;
				usedRoomCheckIterations++;
				if(usedRoomCheckIterations > subgen.config.usedRoomCheckIterations) break;
			}
			// The name is recorded before the override or corridor substitution below and before
			// the collision check, so it counts as used even if another prefab is placed or the
			// room is discarded.
			subgen.usedRoomNames.Add(roomPrefab.name);
			yield return null;
			if(roomPrefabOverride != null) {
				roomPrefab = roomPrefabOverride;
				yield return null;
			}	else if(parentRoom != null && !parentRoom.isClusterCorridor && Rand.R(0f, 1f) <= biomeSettings.clusterRoomCorridorChance && level + 1 < biomeSettings.targetClusterNumLevels) {
				yield return null;
				roomPrefab = biomeSettings.clusterCorridors[Rand.R(0, biomeSettings.clusterCorridors.Length)];
				yield return null;
			}
			GameObject subRoomContainer = null;
			GameObject room = GameObject.Instantiate(roomPrefab);
			Room r = room.GetComponent<Room>();
			yield return null;
			yield return null;
			r.DisablePropColliders();
			yield return null;
			GameObject mapMesh = r.mapMesh;
			if(mapMesh != null) {
				// Iterates backwards because DestroyImmediate removes each child at once, which
				// would shift the indices of a forward loop.
				for(int i = mapMesh.transform.childCount - 1; i >= 0; i--) {
					GameObject.DestroyImmediate(mapMesh.transform.GetChild(i).gameObject);
					yield return null;
				}
			}
			// Points every exit back at its room; exit.room is later read by ConnectWith callers,
			// GenerateClusterLoops and FitDoorToExit.
			r.zAlignedExit.room = r;
			foreach(RoomExit otherExit in r.otherExits) {
				otherExit.room = r;
				yield return null;
			}
			if(cluster.rooms.Count == 0) {
				room.transform.position = position;
				room.transform.parent = cluster.gameObject.transform;
				yield return null;
				if(otherClusterExit == null) {
					// Each axis gets a random angle snapped to a multiple of clusterAngleSnap;
					// with snap 90, a draw of 200 gives round(2.22) = 2, so 180 degrees.
					room.transform.rotation = Quaternion.Euler(Mathf.Round(Rand.R(0f, 360f) / (biomeSettings.clusterAngleSnap)) * biomeSettings.clusterAngleSnap, Mathf.Round(Rand.R(0f, 360f) / (biomeSettings.clusterAngleSnap)) * biomeSettings.clusterAngleSnap, Mathf.Round(Rand.R(0f, 360f) / (biomeSettings.clusterAngleSnap)) * biomeSettings.clusterAngleSnap);
					yield return null;
				}	else {
					// When joining another cluster, the room is jittered by up to
					// clusterRandomTranslation per axis in its own space, aimed at the other exit,
					// then tilted by up to clusterRandomAngle.
					room.transform.Translate(new Vector3(Rand.R(-biomeSettings.clusterRandomTranslation, biomeSettings.clusterRandomTranslation), Rand.R(-biomeSettings.clusterRandomTranslation, biomeSettings.clusterRandomTranslation), Rand.R(-biomeSettings.clusterRandomTranslation, biomeSettings.clusterRandomTranslation)));
					yield return null;
					room.transform.LookAt(otherClusterExit.exit.transform.position);
					yield return null;
					room.transform.Rotate(new Vector3(Rand.R(-biomeSettings.clusterRandomAngle, biomeSettings.clusterRandomAngle), Rand.R(-biomeSettings.clusterRandomAngle, biomeSettings.clusterRandomAngle), Rand.R(-biomeSettings.clusterRandomAngle, biomeSettings.clusterRandomAngle)));
					yield return null;
				}
			}	else {
				// Later rooms hang off a "sub_room" container placed roomGap in front of the
				// parent exit with the exit's rotation. It is first parented to the exit so the
				// following rotations are in exit-local terms.
				subRoomContainer = new GameObject("sub_room");
				subRoomContainer.transform.position = parentExit.exit.transform.position;
				subRoomContainer.transform.position += parentExit.exit.transform.forward * biomeSettings.roomGap;
				subRoomContainer.transform.rotation = parentExit.exit.transform.rotation;
				subRoomContainer.transform.parent = parentExit.exit.transform;
				yield return null;
				// Adds 180 degrees of yaw so the container faces back toward the parent exit. It
				// is then spun about its own forward axis by a random angle snapped to
				// clusterRoomAngleSnap, and reparented to the cluster while keeping its world
				// pose.
				subRoomContainer.transform.localRotation = Quaternion.Euler(subRoomContainer.transform.localRotation.eulerAngles.x, subRoomContainer.transform.localRotation.eulerAngles.y + 180f, subRoomContainer.transform.localRotation.eulerAngles.z);
				subRoomContainer.transform.Rotate(Vector3.forward, Mathf.Round(Rand.R(0f, 360f) / (biomeSettings.clusterRoomAngleSnap)) * biomeSettings.clusterRoomAngleSnap);
				subRoomContainer.transform.parent = cluster.gameObject.transform;
				yield return null;
				room.transform.parent = subRoomContainer.transform;
				// Shifts the room by the negated local offset of its z-aligned exit, so that exit
				// sits at the container origin.
				room.transform.localPosition = -r.zAlignedExit.exit.transform.localPosition;
				room.transform.localRotation = Quaternion.identity;
				r.parentRoom = parentRoom;
				yield return null;
			}
			bool intersected = false;
			// The first room is tested against everything; later rooms exclude the parent's main
			// mesh, which they meet at the shared exit.
			if(cluster.rooms.Count == 0) {
				intersected = CollisionCheck.Intersects(r);
				yield return null;
			}	else {
				intersected = CollisionCheck.Intersects(r, new GameObject[] { parentRoom.mainMesh });
				yield return null;
			}
			if(!intersected) {
				if(cluster.rooms.Count > 0) {
					// A random flange is placed at the new room's z-aligned exit, and its two
					// exits' vertices are aligned to the parent exit and the room exit. The map
					// mesh is instantiated from sharedMesh before its vertices are made unique, so
					// the shared asset is left untouched.
					GameObject roomFlange = GameObject.Instantiate(biomeSettings.flanges[Rand.R(0, biomeSettings.flanges.Length)]);
					yield return null;
					Room f = roomFlange.GetComponent<Room>();
					roomFlange.transform.parent = room.transform;
					roomFlange.transform.localPosition = r.zAlignedExit.exit.transform.localPosition;
					roomFlange.transform.localRotation = r.zAlignedExit.exit.transform.localRotation;
					f.zAlignedExit.room = f;
					f.otherExits[0].room = f;
					yield return null;
					CorridorGen.AlignVertices(f.zAlignedExit, parentExit, true);
					yield return null;
					CorridorGen.AlignVertices(f.otherExits[0], r.zAlignedExit, true);
					yield return null;
					f.mapMesh.GetComponent<MeshFilter>().mesh = CorridorGen.MakeVerticesUnique(GameObject.Instantiate(f.mapMesh.GetComponent<MeshFilter>().sharedMesh));
					yield return null;
					f.mainMesh.AddComponent<MeshCollider>();
					yield return null;
				}
				// cluster.rooms holds the room itself for the first entry and the sub_room
				// container for every later one; roomAdded mirrors this.
				if(cluster.rooms.Count == 0) {
					cluster.rooms.Add(room);
					roomAdded = room;
					yield return null;
				}	else {
					cluster.rooms.Add(subRoomContainer);
					roomAdded = subRoomContainer;
					yield return null;
				}
				if(parentRoom != null) {
					r.ConnectWith(parentRoom);
					yield return null;
				}
				r.ScaleLights(subgenConfig.worldScale);
				yield return null;
				r.biomeGen = biomeGen;
				yield return null;
				r.mainMesh.AddComponent<MeshCollider>();
				yield return null;
				r.InitMarkers();
				yield return null;
				// Links both exits to each other; FitDoorToExit reads connectingExit to size the
				// door.
				if(parentExit != null) {
					r.zAlignedExit.connectingExit = parentExit;
					parentExit.connectingExit = r.zAlignedExit;
					yield return null;
				}
				if(addSubRooms) {
					// A root room not joining another cluster also grows a subtree from its
					// z-aligned exit, which has no parent. When joining another cluster, that exit
					// is left free.
					if(cluster.rooms.Count == 1 && parentExit == null && otherClusterExit == null) {
						var addRoomEnumerator = AddRoomToCluster(r.zAlignedExit, maxClusterSize, level + 1, Vector3.zero, null, cluster, false, true, null, gameObjectReturn);
						while(addRoomEnumerator.MoveNext()) {
							yield return addRoomEnumerator.Current;
						}
						yield return null;
					}
					// Depth-first: each exit's whole subtree finishes before the next exit is
					// tried, so earlier exits use up more of the maxClusterSize and level budget.
					foreach(RoomExit exit in r.otherExits) {
						var addRoomEnumerator = AddRoomToCluster(exit, maxClusterSize, level + 1, Vector3.zero, null, cluster, false, true, null, gameObjectReturn);
						while(addRoomEnumerator.MoveNext()) {
							yield return addRoomEnumerator.Current;
						}
						yield return null;
					}
				}
				// Doors only go on non-root, non-forced rooms, with probability doorChance. The
				// door ends up midway between the two exits, takes the parent exit's rotation and
				// is parented to it.
				if(Rand.R(0f, 1f) <= biomeSettings.doorChance && parentExit != null && !force) {
					GameObject door = GameObject.Instantiate(biomeSettings.doors[Rand.R(0, biomeSettings.doors.Length)]);
					yield return null;
					door.transform.position = parentExit.exit.transform.position;
					door.transform.position = (parentExit.exit.transform.position + r.zAlignedExit.exit.transform.position) * 0.5f;
					door.transform.rotation = parentExit.exit.transform.rotation;
					door.transform.parent = parentExit.exit.transform;
					parentExit.door = door;
					yield return null;
					FitDoorToExit(door, parentExit, biomeSettings.doorMargin);
					yield return null;
				}
			}	else {
				// Deleting the container also deletes the room parented under it; the parent exit
				// is then marked unused.
				if(cluster.rooms.Count == 0) {
					GameObject.DestroyImmediate(room);
					yield return null;
				}	else {
					GameObject.DestroyImmediate(subRoomContainer);
					yield return null;
				}
				unusedExit = true;
			}
		}	else {
			unusedExit = true;
		}
		// Each exit is added at most once; GenerateClusterLoops later tries to join these exits
		// with corridors.
		if(unusedExit && !cluster.unusedExits.Contains(parentExit)) {
			yield return null;
			cluster.unusedExits.Add(parentExit);
			yield return null;
		}
		gameObjectReturn.otherValue = roomAdded;
	}

	/// <summary>
	/// Measures the door's X/Y extent in its own space from the eight corners of its BoxCollider,
	/// and turns it 90 degrees about its forward axis when its orientation differs from the exit's.
	/// It then scales X and Y uniformly to cover the average of the exit's and the connecting
	/// exit's size plus doorMargin, leaving Z unchanged.
	/// </summary>
	public static void FitDoorToExit(GameObject door, RoomExit exit, float doorMargin) {
		//make door containing both bounds on the same axis as the exit
		bool hortizontalDoor = false;
		bool hortizontalExit = false;
		bool ignoreDifferentSizes = false;
		Door doorComponent = door.GetComponentInChildren<Door>();
		BoxCollider bc = null;
		if(doorComponent != null) {
			doorComponent.ToggleColliders(true);
			bc = doorComponent.GetComponentInChildren<BoxCollider>();
		}	else {
			bc = door.GetComponentInChildren<BoxCollider>();
		}
		Transform t = door.transform;
		Transform tbc = bc.transform;
		Vector3 bcc = bc.center;
		Vector3 bcs = bc.size;
		// Each corner is taken from collider space to world space and back into door space, so the
		// min/max below include any rotation or scale between the collider and the door root.
		Vector3 doorTopLeft = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(-bcs.x, bcs.y, -bcs.z) * 0.5f)));
		Vector3 doorTopRight = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(bcs.x, bcs.y, -bcs.z) * 0.5f)));
		Vector3 doorBottomLeft = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(-bcs.x, -bcs.y, -bcs.z) * 0.5f)));
		Vector3 doorBottomRight = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(bcs.x, -bcs.y, -bcs.z) * 0.5f)));
		Vector3 doorTopLeftBack = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(-bcs.x, bcs.y, bcs.z) * 0.5f)));
		Vector3 doorTopRightBack = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(bcs.x, bcs.y, bcs.z) * 0.5f)));
		Vector3 doorBottomLeftBack = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(-bcs.x, -bcs.y, bcs.z) * 0.5f)));
		Vector3 doorBottomRightBack = t.InverseTransformPoint(tbc.TransformPoint(bcc + (new Vector3(bcs.x, -bcs.y, bcs.z) * 0.5f)));
		float doorMinX = Mathf.Min(new float[] { doorTopLeft.x, doorTopRight.x, doorBottomLeft.x, doorBottomRight.x, doorTopLeftBack.x, doorTopRightBack.x, doorBottomLeftBack.x, doorBottomRightBack.x });
		float doorMaxX = Mathf.Max(new float[] { doorTopLeft.x, doorTopRight.x, doorBottomLeft.x, doorBottomRight.x, doorTopLeftBack.x, doorTopRightBack.x, doorBottomLeftBack.x, doorBottomRightBack.x });
		float doorMinY = Mathf.Min(new float[] { doorTopLeft.y, doorTopRight.y, doorBottomLeft.y, doorBottomRight.y, doorTopLeftBack.y, doorTopRightBack.y, doorBottomLeftBack.y, doorBottomRightBack.y });
		float doorMaxY = Mathf.Max(new float[] { doorTopLeft.y, doorTopRight.y, doorBottomLeft.y, doorBottomRight.y, doorTopLeftBack.y, doorTopRightBack.y, doorBottomLeftBack.y, doorBottomRightBack.y });
		float doorWidth = doorMaxX - doorMinX;
		float doorHeight = doorMaxY - doorMinY;
		// A square door stays classed as vertical (hortizontalDoor false).
		if(doorWidth > doorHeight) {
			hortizontalDoor = true;
		}	else if(doorWidth == doorHeight) {
			ignoreDifferentSizes = true;
		}
		hortizontalExit = exit.width > exit.height;
		if(exit.width == exit.height) {
			ignoreDifferentSizes = true;
		}
		// Example: a 4x2 door (horizontal) in a 3x5 exit (vertical) is rotated, and its measured
		// size becomes 2x4.
		if(hortizontalDoor != hortizontalExit) {
			door.transform.Rotate(Vector3.forward, 90f);
			//swap door width and height
			float tmp = doorWidth;
			doorWidth = doorHeight;
			doorHeight = tmp;
		}
		//fit checking 1 exit ahead
		float connectingExitWidth = exit.width;
		float connectingExitHeight = exit.height;
		// Uses the bounding box of the connecting exit's vertices, measured in the now possibly
		// rotated door space, in place of exit.width and exit.height; the door min/max variables
		// are reused for this.
		if(exit.connectingExit != null && exit.connectingExit.room.mainMesh != null) {
			Mesh connectingExitMesh = exit.connectingExit.room.mainMesh.GetComponent<MeshFilter>().sharedMesh;
			doorMinX = float.MaxValue;
			doorMaxX = float.MinValue;
			doorMinY = float.MaxValue;
			doorMaxY = float.MinValue;
			Vector3[] meshVertices = connectingExitMesh.vertices;
			foreach (int vertex in exit.connectingExit.vertices) {
				Vector3 meshVertexInDoorSpace = door.transform.InverseTransformPoint(exit.connectingExit.room.mainMesh.transform.TransformPoint(meshVertices[vertex]));
				doorMinX = Mathf.Min(doorMinX, meshVertexInDoorSpace.x);
				doorMaxX = Mathf.Max(doorMaxX, meshVertexInDoorSpace.x);
				doorMinY = Mathf.Min(doorMinY, meshVertexInDoorSpace.y);
				doorMaxY = Mathf.Max(doorMaxY, meshVertexInDoorSpace.y);
			}
			connectingExitWidth = doorMaxX - doorMinX;
			connectingExitHeight = doorMaxY - doorMinY;
		}
		// Example: exit width 3, connecting width 5, margin 0.5, door width 2 gives (4 + 0.5) / 2
		// = 2.25. For height, 2, 2, 0.5 and 2 give 1.25. The larger value, 2.25, scales X and Y,
		// and Z keeps factor 1.
		float scaleFactorWidth = (((exit.width + connectingExitWidth) * 0.5f) + doorMargin)/ (doorWidth);
		float scaleFactorHeight = (((exit.height + connectingExitHeight) * 0.5f) + doorMargin)/ doorHeight;
		float doorScaleFactor = Mathf.Max(scaleFactorWidth, scaleFactorHeight);
		door.transform.localScale = door.transform.localScale.Mul(new Vector3(doorScaleFactor, doorScaleFactor, 1f));
	}
}
