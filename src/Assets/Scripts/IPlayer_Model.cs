/*
 * Player model contract adding mission, nanite total, difficulty and an Update taking dT.
 */
using UnityEngine;

public interface IPlayer_Model : IChassis_Model, IActor_Model {
	int mission { get; set; }
	int totalNanites { get; }
	int difficulty { get; set; }
	void Update (float dT);
}
