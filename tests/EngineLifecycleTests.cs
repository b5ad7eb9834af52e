/*
 * Drives components through frames of the test engine and checks what each leaves behind:
 * interpolated positions and their helper objects, timed destruction, pooled reuse with a
 * restarted timer, a delayed level load and a coroutine that toggles behaviours. Each test builds
 * its objects in code, sets their fields as serialized values would be, runs a counted number of
 * frames with Engine.Run and asserts between runs, so the frame counts pin down when each effect
 * happens.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// What the inspector would have set on a component's serialized fields.
static class Inspector
{
    /// <summary>
    /// Writes the field by reflection, public or not, and returns the target so calls chain; a name
    /// matching no field makes GetField return null and the call throw, and private fields of a
    /// base class are not found.
    /// </summary>
    public static T Set<T>(this T target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }

    /// <summary>
    /// Tangents of 1 at (0,0) and (1,1) make the curve the straight line y = x, so Evaluate(0.3f)
    /// gives 0.3f.
    /// </summary>
    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    }
}

public class EngineLifecycleTests : GameTest
{
    [Fact]
    public void SmoothUpdateSnapsOnFixedStepsAndLerpsBetweenThemThenRemovesItsHelpers()
    {
        SmoothUpdate smooth = new GameObject("Ship").AddComponent<SmoothUpdate>();
        Time.fixedDeltaTime = 2f / 60f;
        smooth.targetPosition = new Vector3(8f, 0f, 0f);

        Engine.Run(1); // no fixed step yet: half way from where Awake found it
        Assert.Equal(4f, smooth.currentPosition.x, 3);
        Engine.Run(1); // FixedUpdate takes the new start, LateUpdate goes half of the rest
        Assert.Equal(6f, smooth.currentPosition.x, 3);

        // Destroy takes effect at the end of the frame, so the helpers are still findable right
        // after it and gone only after one more frame.
        Object.Destroy(smooth.gameObject);
        Assert.NotNull(GameObject.Find("SmoothUpdate_FROM"));
        Engine.Run(1);
        Assert.Null(GameObject.Find("SmoothUpdate_FROM"));
        Assert.Null(GameObject.Find("SmoothUpdate_TO"));
    }

    [Fact]
    public void KillAfterTimeDestroysItsObjectAfterItsLifetime()
    {
        GameObject spark = new GameObject("Spark");
        // Added to an inactive object, the component gets no Awake until SetActive(true), so the
        // lifetime set here is in place before it runs.
        spark.SetActive(false);
        spark.AddComponent<KillAfterTime>().lifetime = 0.5f;
        spark.SetActive(true);

        // Alive after 29 frames and gone after 31 places the destruction at frame 30 or 31.
        Engine.Run(29);
        Assert.True(spark != null);
        Engine.Run(2);
        Assert.True(spark == null);
    }

    [Fact]
    public void PooledKillAfterTimeRepoolsAfterItsLifetimeAndRespawnsWithAFreshTimer()
    {
        GameObject prefab = new GameObject("Spark");
        // An inactive prefab gets no updates, so its own KillAfterTime never counts down.
        prefab.SetActive(false);
        prefab.AddComponent<PoolablePrefab>();
        prefab.AddComponent<KillAfterTime>().lifetime = 0.5f;

        GameObject first = PoolablePrefab.Get(prefab, Vector3.one, Quaternion.identity);
        Assert.True(first.activeSelf);
        Engine.Run(33);
        Assert.False(first.activeSelf);
        Assert.Equal("PoolablePrefabs", first.transform.parent.name);

        // The pooled object is handed out again instead of a new one, and still being active
        // twenty frames later shows its timer began again at respawn.
        Assert.Same(first, PoolablePrefab.Get(prefab, Vector3.zero, Quaternion.identity));
        Engine.Run(20);
        Assert.True(first.activeSelf);

        Engine.Run(14); // repooled again, then destroyed: OnDestroy takes it out of the pool
        Object.Destroy(first);
        Engine.Run(1);
        GameObject next = PoolablePrefab.Get(prefab, Vector3.zero, Quaternion.identity);
        Assert.NotSame(first, next);
        Assert.True(next.activeSelf);
    }

    [Fact]
    public void LevelOnDelayWaitsFromStartThenLoadsTheLevelKeepingOnlyDontDestroyOnLoad()
    {
        GameObject keep = new GameObject("Keep");
        Object.DontDestroyOnLoad(keep);
        LevelOnDelay delay = new GameObject("Delay").AddComponent<LevelOnDelay>();
        delay.delay = 0.5f;
        delay.level = 2;

        Engine.Run(20);
        Assert.Contains("Wait for 0.5 seconds, then load level 2", log);
        Assert.DoesNotContain("Loading level", log);
        Engine.Run(20);
        Assert.Contains("Loading level 2", log);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(delay == null);
        Assert.True(keep != null);
    }

    [Fact]
    public void FixImageEffectsTogglesItsObjectsBehavioursOffAndBackFramesAfterStartOnACoroutinerThatThenGoes()
    {
        GameObject cam = new GameObject("Cam");
        Light glow = cam.AddComponent<Light>();
        cam.AddComponent<FixImageEffects54>();

        Engine.Run(4); // Start, then four frames of yield null
        Assert.True(glow.enabled);
        Engine.Run(1);
        Assert.False(glow.enabled);
        Assert.NotNull(GameObject.Find("Coroutiner"));
        Engine.Run(1);
        Assert.False(glow.enabled);
        Engine.Run(1);
        Assert.True(glow.enabled);
        Engine.Run(2);
        Assert.Null(GameObject.Find("Coroutiner"));
    }
}
