/*
 * Get and set contract for PerfData, with an onDataChanged signal that carries a PerfData.
 */
using strange.extensions.signal.impl;

public interface IPerfDataService {
	void SetPerfSettings (PerfData data);
	PerfData GetPerfSettings ();
	Signal<PerfData> onDataChanged { get; }
}
