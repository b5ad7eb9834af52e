using UnityEngine;

// Random numbers for the level generator. R and N draw from one stream that SetSeed makes reproducible (the subgen
// seed); GUs draws from a separate unseeded stream, so weapon spread does not disturb the level's sequence.
public class Rand : MonoBehaviour
{
    private static System.Random _seeded = new System.Random();
    private static readonly System.Random _unseeded = new System.Random();

    public static void SetSeed(int seed)
    {
        _seeded = new System.Random(seed);
    }

    // min inclusive, max exclusive (like Random.Range for ints); returns min when the range is empty
    public static int R(int min, int max)
    {
        return max <= min ? min : _seeded.Next(min, max);
    }

    public static float R(float min, float max)
    {
        return min + (float)_seeded.NextDouble() * (max - min);
    }

    // standard normal sample from the seeded stream
    public static float N()
    {
        return Gauss(_seeded);
    }

    // gaussian sample (unseeded) with the given mean and standard deviation
    public static float GUs(float mean, float spread)
    {
        return mean + spread * Gauss(_unseeded);
    }

    private static float Gauss(System.Random r)
    {
        double u1 = 1.0 - r.NextDouble(), u2 = r.NextDouble();
        return (float)(System.Math.Sqrt(-2.0 * System.Math.Log(u1)) * System.Math.Cos(2.0 * System.Math.PI * u2));
    }
}
