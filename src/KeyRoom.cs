using System;

// A candidate room for a zone's key; the lowest score is the best choice.
public class KeyRoom : IComparable<KeyRoom>
{
    public Room room;
    public float score;

    public int CompareTo(KeyRoom other)
    {
        return score.CompareTo(other.score);
    }
}
