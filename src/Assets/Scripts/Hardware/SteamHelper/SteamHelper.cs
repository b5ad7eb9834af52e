/*
 * Pauses game time while the Steam overlay is open and restores the earlier pause state when it
 * closes. Init registers the overlay callback, and OnStatsUpdated forwards stat-push requests to
 * SteamManager.
 */
using UnityEngine;
using Steamworks;

public class SteamHelper : ISteamHelper {

	[Inject]
	public ITime time { get; set; }

	private Callback<GameOverlayActivated_t> _onOverlay;
	private bool _wasPaused;
	
	public void OnStatsUpdated (bool pushNow = false) {
		SteamManager.OnStatsUpdated(pushNow);
	}

	[PostConstruct]
	public void Init() {
		_onOverlay = Callback<GameOverlayActivated_t>.Create(x => {
			// The pause state is saved only when the overlay opens, so closing it returns time to
			// whatever it was before.
			bool active = System.Convert.ToBoolean(x.m_bActive);
			if (active) {
				_wasPaused = time.isPaused;
				if (!_wasPaused) {
					time.Pause(true);
				}
			} else {
				time.Pause(_wasPaused);
			}
		});
	}
}
