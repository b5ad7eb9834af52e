/// <summary>
/// Plain data holder pairing two room exits with their clusters and a distance value.
/// </summary>
public class UnusedExitPair {
    public RoomExit a;
    public RoomExit b;

    public Cluster clusterA;
    public Cluster clusterB;

    public float distance;
}
