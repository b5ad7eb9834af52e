/// <summary>
/// Exposes each game preference as a separate read-write property. These cover shake and camera
/// roll, language, tutorial, news, the VR reticle, tunnel and tips settings, TrackIR and campaign
/// difficulty.
/// </summary>
public interface IGamePrefsMgr
{
    ScreenShakeSetting shake {get;set;}
    Language language {get;set;}
    bool tutorial {get;set;}
    string lastUpdateNews {get;set;}
    ScreenShakeSetting camRoll {get;set;}
    ReticleMode vrReticleMode {get;set;}
    VrTunnelPresetName vrTunnelPreset {get;set;}
    VrTunnelStrength vrTunnelStrength {get;set;}
    VrTunnelMotion vrTunnelMotion {get;set;}
    bool vrTunnelMask {get;set;}
    bool vrTunnelGrid {get;set;}
    bool vrTipsOnStartup {get;set;}
    bool useTrackIr {get;set;}
    int campaignDifficulty {get;set;}
}
