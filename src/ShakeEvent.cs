// A camera-shake request: amplitude and duration (weapon model JSON, damage and ram signals).
[System.Serializable]
public struct ShakeEvent
{
    public float amp;
    public float dur;
}
