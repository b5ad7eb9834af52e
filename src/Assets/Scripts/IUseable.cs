/*
 * World object the player can use: range, labels, type, Use by a player and PostUse.
 */
using UnityEngine;

public interface IUseable {
	Transform transform { get; }
	bool canUse { get; }
	UseableType type { get; }
	GameObject gameObject { get; }
	float range { get; }
	LangKeyData label { get; }
	LangKeyData info { get; }
	void Use (IPlayer_Mediator user);
	void PostUse ();
}
