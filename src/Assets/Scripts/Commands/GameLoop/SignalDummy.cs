// Empty payload for signals that carry nothing (ModeRestartSignal, TogglePixelSignal, TogglePosteriseSignal).
public struct SignalDummy { }
