/*
 * Read-only view of a Transform that reads its pose live on every access; the ref parameter stores
 * only the reference, so reassigning the caller's variable later has no effect.
 */
using UnityEngine;

public class TransformReader
{
	protected Transform _transform;
	
	public TransformReader(ref Transform transform)
	{
		_transform = transform;
	}
		
	public Vector3 position { get { return _transform.position; } }
	public Quaternion rotation { get { return _transform.rotation; } }
	public Vector3 forward { get { return _transform.forward; } }
	public Vector3 up { get { return _transform.up; } }
	public Vector3 right { get { return _transform.right; } }
}
