/*
 * Ease pairs a shape on 0..1 from Curve with one wrapper that clamps elapsed/duration and scales
 * by distance, so each curve is written once; In and InOut build the power families, and
 * EaseStateless samples a curve with start 0 and distance 1.
 */
using System;

// Easing curves (Penner's equations): an EaseFunction maps (start, distance, elapsed, duration) to a value that
// goes from start to start + distance as elapsed goes from 0 to duration.
public static class Interpolate
{
    public delegate float EaseFunction(float start, float distance, float elapsed, float duration);

    // The eased fraction 0..1 at t (0..1).
    public static float EaseStateless(EaseFunction ease, float t)
    {
        return ease(0f, 1f, t, 1f);
    }

    public static EaseFunction Ease(EaseType type)
    {
        Func<float, float> f = Curve(type);
        return (start, distance, elapsed, duration) =>
        {
            // Zero or negative duration jumps to the end value, and elapsed past duration stays
            // there; e.g. start 60, distance 30, elapsed 0.25, duration 0.5 under EaseOutQuad
            // gives t 0.5, curve 0.75, result 82.5.
            float t = duration <= 0f ? 1f : Math.Clamp(elapsed / duration, 0f, 1f);
            return start + distance * f(t);
        };
    }

    // The curve on 0..1 of each ease type.
    static Func<float, float> Curve(EaseType type)
    {
        switch (type)
        {
            case EaseType.EaseInQuad: return t => t * t;
            // Out curves mirror the In curve: 1 - (1 - t)^2 at t 0.5 is 0.75.
            case EaseType.EaseOutQuad: return t => 1f - In(2, 1f - t);
            case EaseType.EaseInOutQuad: return t => InOut(2, t);
            case EaseType.EaseInCubic: return t => t * t * t;
            case EaseType.EaseOutCubic: return t => 1f - In(3, 1f - t);
            case EaseType.EaseInOutCubic: return t => InOut(3, t);
            case EaseType.EaseInQuart: return t => In(4, t);
            case EaseType.EaseOutQuart: return t => 1f - In(4, 1f - t);
            case EaseType.EaseInOutQuart: return t => InOut(4, t);
            case EaseType.EaseInQuint: return t => In(5, t);
            case EaseType.EaseOutQuint: return t => 1f - In(5, 1f - t);
            case EaseType.EaseInOutQuint: return t => InOut(5, t);
            case EaseType.EaseInSine: return t => 1f - MathF.Cos(t * MathF.PI / 2f);
            case EaseType.EaseOutSine: return t => MathF.Sin(t * MathF.PI / 2f);
            case EaseType.EaseInOutSine: return t => (1f - MathF.Cos(t * MathF.PI)) / 2f;
            // The expo curves pin their ends, because 2 to the power -10 alone would leave about
            // 0.001 at t 0.
            case EaseType.EaseInExpo: return t => t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
            case EaseType.EaseOutExpo: return t => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.EaseInOutExpo: return t => t <= 0f ? 0f : t >= 1f ? 1f
                : t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
            case EaseType.EaseInCirc: return t => 1f - MathF.Sqrt(1f - t * t);
            case EaseType.EaseOutCirc: return t => MathF.Sqrt(1f - (1f - t) * (1f - t));
            case EaseType.EaseInOutCirc: return t => t < 0.5f ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
                : (MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
            // Any EaseType not listed gets the straight line t.
            default: return t => t;
        }
    }

    static float In(int power, float t)
    {
        return MathF.Pow(t, power);
    }

    static float InOut(int power, float t)
    {
        // Each half is the power curve squeezed into half the time: for power 2, t 0.25 gives
        // 0.125 and t 0.75 gives 0.875.
        return t < 0.5f ? In(power, 2f * t) / 2f : 1f - In(power, 2f - 2f * t) / 2f;
    }
}
