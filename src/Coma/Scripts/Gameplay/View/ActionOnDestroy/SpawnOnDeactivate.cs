/*
 * When disabled, waits for the next fixed update, then instantiates clone and each non-null entry
 * of clones at this object's position and rotation as read after that wait.
 */
using System.Collections;
using UnityEngine;
public class SpawnOnDeactivate : ActionOnDestroy {
	public GameObject clone;
    public GameObject[] clones;
    protected override void DoOnDisable()
    {
        base.DoOnDisable();
        Coroutiner.StartCoroutine(Delay());
    }
    IEnumerator Delay()
    {
        yield return new WaitForFixedUpdate();
        if (clone)
        {
            Instantiate(clone, transform.position, transform.rotation);
        }
        if (clones.Length > 0)
        {
            foreach (var cln in clones)
            {
                if (cln)
                {
                    Instantiate(cln, transform.position, transform.rotation);
                }
            }
        }
    }
}
