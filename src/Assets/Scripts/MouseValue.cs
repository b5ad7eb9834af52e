/// <summary>
/// Mouse x and y sample with a timestamp.
/// </summary>
public struct MouseValue {
	public float x;
	public float y;
	public float timestamp;
}
