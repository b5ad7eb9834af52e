/// <summary>
/// Four TrackIR states, NONE being the zero default and TRACKING the last.
/// </summary>
public enum TrackIrStatus
{
    NONE, PRESENT, RUNNING, TRACKING
}
