/*
 * Plain container of saved player preferences. Fields without an initializer start at their type
 * default, so language, camRoll and reticleMode begin at their enum's zero value.
 */
using UnityEngine;

public class GamePrefs
{
	public ScreenShakeSetting shake = ScreenShakeSetting.NORMAL;
	public Language language;
	public bool tutorial = true;
	public string lastUpdateNews;
	public bool useTrackIr;
	public int campaignDifficulty = 1;
	public ScreenShakeSetting camRoll;
	public ScreenShakeSetting monoCamRoll = ScreenShakeSetting.NORMAL;
	public ReticleMode reticleMode;
	public VrTunnelStrength tunnellingMode = VrTunnelStrength.HIGH;
	public VrTunnelMotion tunnellingMotion;
	public bool tunnelMask;
	public bool tunnelGrid;
	public bool vrTipsOnStartup;
}
