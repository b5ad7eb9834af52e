/*
 * Triggers an explosion-type screen shake for player one. The float parameter is the first value,
 * and the string parameter, parsed with invariant culture, is the second, defaulting to 0.5 when
 * blank.
 */
using UnityEngine;
using Behave.Runtime;
using System.Globalization;

public class Shake : AgentAction, IActionClass {

	public Shake() { }

	public bool OnForward(Tree sender) {
		return true;
	}

	public BehaveResult Init(Tree sender) {
		return BehaveResult.Success;
	}

	public BehaveResult Tick(Tree sender) {

		aiInterface.ScreenShake(PlayerID.ONE, sender.ActiveFloatParameter, sender.ActiveStringParameter.Trim().Length > 0 ? float.Parse(sender.ActiveStringParameter, CultureInfo.InvariantCulture) : 0.5f, ShakeType.EXPLODE);

		return BehaveResult.Success;
	}

	public void Reset(Tree sender) { }
}
