/*
 * Finds auto-aim targets. It gathers colliders on targetLayers within distance of origin, then
 * drops those outside the angle around fwd and those whose line of sight hits the non-target
 * layers of allLayers. It also skips colliders whose RootMinusOne is owner or whose chassis is
 * dead. CLOSEST keeps the nearest collider, SHALLOWEST the one closest to the aim direction,
 * RANDOM the first valid one after a shuffle, and ALL every valid one.
 */
using UnityEngine;
using System.Collections.Generic;

public class AutoAimer : IAutoAimer
{
	public Transform[] AutoAim(Vector3 origin, Vector3 fwd, float distance, float angle, Transform owner, int allLayers, int targetLayers, AutoAimMode mode = AutoAimMode.SHALLOWEST)
	{
		// Starts with one null slot so the single-target modes can compare against target[0]. The
		// result is never empty: it holds null when nothing qualifies.
		List<Transform> target = new List<Transform>() { null };

		if (mode == AutoAimMode.ALL)
			target.Clear();

		Collider[] cols = Physics.OverlapSphere(origin, distance, targetLayers);

		if(mode == AutoAimMode.RANDOM && cols.Length > 0)
        {
			//shuffle col set
			for(int i = 0; i < cols.Length; i++)
            {
				int j = Random.Range(i, cols.Length);
				Collider tmp = cols[j];
				cols[j] = cols[i];
				cols[i] = tmp;
			}
        }

		foreach (Collider c in cols)
		{
			// A negative angle turns the cone test off.
			if (angle >= 0 && Vector3.Angle(fwd, c.transform.position - origin) > angle)
				continue;    //projectile direction is the condition, not object's.

			if (Physics.Linecast(origin, c.transform.position, allLayers & ~targetLayers))
				continue;

			switch (mode)
			{
				case AutoAimMode.CLOSEST:
					if (owner == null || c.transform.RootMinusOne() != owner)
					{
						if (target[0] == null || Vector3.Distance(c.transform.position, origin) < Vector3.Distance(target[0].position, origin))
							if(IsAlive(c))
								target[0] = c.transform;
					}
					Debug.DrawLine(origin, c.transform.position, Color.red, 0.2f);
					break;
				case AutoAimMode.SHALLOWEST:
					if (owner == null || c.transform.RootMinusOne() != owner)
					{
						if (target[0] == null || Vector3.Angle(fwd, c.transform.position - origin) < Vector3.Angle(fwd, target[0].position - origin))
							if (IsAlive(c))
								target[0] = c.transform;
					}
					Debug.DrawLine(origin, c.transform.position, Color.red, 0.2f);
					break;
				case AutoAimMode.RANDOM:
					if (owner == null || c.transform.RootMinusOne() != owner)
					{
						if (IsAlive(c))
							target[0] = c.transform;
					}
					break;
				case AutoAimMode.ALL:
					if (owner == null || c.transform.RootMinusOne() != owner)
					{
						if (IsAlive(c))
							target.Add(c.transform);
					}
					break;
			}
			if (mode == AutoAimMode.RANDOM && target[0] != null)
				break;
		}

		if (target.Count == 0)
			target.Add(null);
		else if (target[0] != null)
			Debug.DrawLine(origin, target[0].position, Color.green, 0.2f);

		return target.ToArray();
	}

	/// <summary>
	/// Colliders without a chassis interface count as alive.
	/// </summary>
	private bool IsAlive(Collider c)
    {
		IChassis_Mediator chassis = c.transform.RootMinusOne().gameObject.GetInterface<IChassis_Mediator>();

		if (chassis != null)
			return chassis.isAlive;
		else
			return true;
    }
}
