/// <summary>
/// Values equal the sample counts, so a cast to int gives 1, 2, 4 or 8.
/// </summary>
public enum MSAAMode {
    X1 = 1,
    X2 = 2,
    X4 = 4,
    X8 = 8
}
