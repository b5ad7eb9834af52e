using System.Collections;
using UnityEngine;

// Runs coroutines for code that is not (or no longer) a live MonoBehaviour, on a hidden host object that
// survives level loads and removes itself when the routine ends.
public static class Coroutiner
{
    public static Coroutine StartCoroutine(IEnumerator routine, MonoBehaviour host = null)
    {
        if (host != null && host.isActiveAndEnabled) return host.StartCoroutine(routine);
        return StartCoroutineStatic(routine, "Coroutiner");
    }

    public static Coroutine StartCoroutineStatic(IEnumerator routine, string name)
    {
        var go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<Host>().Run(routine);
    }

    class Host : MonoBehaviour
    {
        public Coroutine Run(IEnumerator routine)
        {
            return StartCoroutine(RunThenDestroy(routine));
        }

        IEnumerator RunThenDestroy(IEnumerator routine)
        {
            yield return StartCoroutine(routine);
            Destroy(gameObject);
        }
    }
}
