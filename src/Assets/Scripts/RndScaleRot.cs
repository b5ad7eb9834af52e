/*
 * Once at start, multiplies the existing local scale by random factors and adds a random rotation,
 * each drawn between its min and max.
 */
using UnityEngine;

public class RndScaleRot : MonoBehaviour 
{
	public Vector3 minRot;
	public Vector3 maxRot;

	public Vector3 minScaleFactor = Vector3.one;
	public Vector3 maxScaleFactor = Vector3.one;
	public bool uniformScale = true;
	
	private void Start () 
	{
		Transform t = transform;
		
		// Uniform mode uses only the x bounds, so x from 0.5 to 2 scales all three axes by one
		// shared factor.
		if ( uniformScale )
			t.localScale *= Random.Range(minScaleFactor.x, maxScaleFactor.x);
		else
		{
			Vector3 factor = new Vector3(	Random.Range(minScaleFactor.x, maxScaleFactor.x),
			                             	Random.Range(minScaleFactor.y, maxScaleFactor.y),
			                             	Random.Range(minScaleFactor.z, maxScaleFactor.z));
			Vector3 localS = t.localScale;
			localS.x *= factor.x;
			localS.y *= factor.y;
			localS.z *= factor.z;
			t.localScale = localS;
		}
		
		// The random Euler angles are applied on top of the current rotation.
		t.Rotate(new Vector3(	Random.Range(minRot.x, maxRot.x),
		                     	Random.Range(minRot.y, maxRot.y),
		                     	Random.Range(minRot.z, maxRot.z)));
	}
}
