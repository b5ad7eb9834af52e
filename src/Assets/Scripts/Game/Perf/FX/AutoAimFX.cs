/*
 * Draws a jagged line with a LineRenderer from this object to a target, then fades it and destroys
 * the object. Fire builds the path once and only once per instance, guarded by fired. It splits
 * the straight distance into random segments rescaled to sum to that distance. Each interior point
 * lies on a quadratic Bezier curve through a randomly tilted control point, pushed out by a random
 * offset. Update drags the points along with the owner's movement, sharing out less of it the
 * further along the path a point is. The Fade coroutine holds, darkens and then destroys the line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using TELDANEX;

[RequireComponent(typeof(LineRenderer))]
public class AutoAimFX : MonoBehaviour
{
    Vector3[] points;
    LineRenderer lr;
    Transform _owner;
    Vector3 lastOwnerPos;

    [SerializeField]
    private float bezierStrengthFactor = 0.5f;

    [SerializeField]
    float minSegLength = 0.5f, maxSegLength = 5.0f, minDeviation = 0.5f, maxDeviation = 2.0f, minTime = 0.05f, maxTime = 0.2f;

    [Range(0.0f, 1.0f)]
    [SerializeField]
    float sustainFactor = 0.5f;

    [SerializeField]
    float angleOffsetMax = 3.0f;

    [SerializeField]
    private float dummyDistanceFactorMin = 0.3f;
    [SerializeField]
    private float dummyDistanceFactorMax = 0.5f;
    [SerializeField]
    private float dummyDeviationFactor = 0.25f;

    float arcLength;
    List<float> segs;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    public void Fire(float range, Transform owner)
    {
        // The target lies 30 to 50 percent of range ahead with defaults, plus up to a quarter of
        // range on each axis; range 10 gives 3 to 5 units forward and up to 2.5 units sideways.
        Vector3 target = transform.position + Random.Range(range * dummyDistanceFactorMin, range * dummyDistanceFactorMax) * transform.forward 
            + new Vector3(Random.Range(-range * dummyDeviationFactor, range * dummyDeviationFactor), Random.Range(-range * dummyDeviationFactor, range * dummyDeviationFactor), Random.Range(-range * dummyDeviationFactor, range * dummyDeviationFactor));

        Fire(target, owner);
    }

    public void Fire(Vector3 target, Transform owner)
    {
        if (!fired)
        {
            // The object is unparented so the line stays where it was drawn; owner movement is
            // applied by hand in Update instead.
            transform.parent = null;
            _owner = owner;
            lastOwnerPos = _owner.position;

            Vector3 delta = target - transform.position;
            arcLength = delta.magnitude;
            delta.Normalize();

            // The control point follows forward, tilted by up to angleOffsetMax degrees per axis,
            // at arcLength times bezierStrengthFactor; arcLength 8 and factor 0.5 place it 4 units
            // out.
            Vector3 strengthPoint = transform.position + (Quaternion.Euler(
                Random.Range(-angleOffsetMax, angleOffsetMax), Random.Range(-angleOffsetMax, angleOffsetMax), Random.Range(-angleOffsetMax, angleOffsetMax))
                * transform.forward) * arcLength * bezierStrengthFactor;

            float totLength = 0.0f;
            segs = new List<float>();

            // Segments are drawn until their total reaches arcLength, so the total usually
            // overshoots.
            while (totLength < arcLength)
            {
                float length = Random.Range(minSegLength, maxSegLength);
                segs.Add(length);
                totLength += length;
            }

            // The overshoot is scaled away: with arcLength 6 and segments 4 and 3, the factor 6/7
            // gives about 3.43 and 2.57.
            float _delta = arcLength / totLength;
            for (int i = 0; i < segs.Count; i++)
                segs[i] *= _delta;

            // There is one point per segment; the first is the start, the last is the target, and
            // interior points sit at their cumulative fraction of the length.
            points = new Vector3[segs.Count];

            float sum = 0.0f;
            points[0] = transform.position;
            for (int i = 1; i < points.Length - 1; i++)
            {
                sum += segs[i - 1] / arcLength;
                // The nested Lerp evaluates the quadratic Bezier from the start through
                // strengthPoint to the target at parameter sum.
                points[i] = Vector3.Lerp(Vector3.Lerp(transform.position, strengthPoint, sum), Vector3.Lerp(strengthPoint, target, sum), sum)
                                  + new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1)).normalized * Random.Range(minDeviation, maxDeviation);
            }

            points[points.Length - 1] = target;

            // The vertex count must be set before SetPosition fills each index.
            lr.SetVertexCount(points.Length);

            int j = 0;
            foreach (Vector3 p in points)
            {
                lr.SetPosition(j, p);
                ++j;
            }

            StartCoroutine(Fade());

            fired = true;
        }
    }

    IEnumerator Fade()
    {
        // t2 is the total lifetime and t1 the fading part; t2 0.1 with sustainFactor 0.5 holds for
        // 0.05 seconds and fades for 0.05.
        float t2 = Random.Range(minTime, maxTime);
        float t1 = t2 - (t2 * sustainFactor);
        float t = t2;

        while (t > t1)
        {
            t -= Time.deltaTime;
            yield return TELDANEX.Wait.eof;
        }

        Color col = lr.material.GetColor("_TintColor");
        Color end = Color.black;

        while (t > 0.0f)
        {
            t -= Time.deltaTime;
            // t/t1 falls from 1 to 0, taking the tint from its original colour to black.
            lr.material.SetColor("_TintColor", Color.Lerp(end, col, t / t1));
            yield return TELDANEX.Wait.eof;
        }

        Destroy(gameObject);
    }

    bool fired;
    void Update()
    {
        // _owner is only set in Fire, so points and segs exist whenever this runs.
        if (_owner)
        {
            Vector3 delta = _owner.position - (lastOwnerPos);
            lastOwnerPos = _owner.position;
            float sum = 0.0f;
            for (int i = 0; i < points.Length; i++)
            {
                // Each point receives a share of the owner's movement that falls linearly with the
                // distance already covered before it; the first point moves fully.
                points[i] += Vector3.Lerp(delta, Vector3.zero, sum / arcLength);
                lr.SetPosition(i, points[i]);
                sum += segs[i];
            }
        }
    }

    void OnDestroy()
    {
        // Destroys the material copy that reading lr.material made for this object.
        Destroy(lr.material);
    }
}
