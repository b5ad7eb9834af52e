/*
 * Flies a particle emitter outward along its forward axis from a random orientation, slowing down
 * while its particles shrink and last longer, then stops emitting. Go starts a run; Update drives
 * it until _lifetime passes.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ExplosionStreamer : MonoBehaviour
{
	[SerializeField] float _minSpeed = 10;
	[SerializeField] float _maxSpeed = 50;
	[SerializeField] float _lifetime = 2;
	[SerializeField] float _minRotRate;
	[SerializeField] float _maxRotRate = 60;
	[SerializeField] float _finalLifetimeFactor = 3;
	[SerializeField] float _finalSizeFactor = 0.2f;
	[SerializeField] EaseType _sizeEase = EaseType.EaseOutQuad;

	Vector3 _rotRate = Vector3.zero;
	float _t;
	float _initSpeed;
	float _initStartSize;
	float _initLifetime;

	ParticleSystem _ps;
	Interpolate.EaseFunction _ease;

	void Awake()
	{
		_ps = GetComponent< ParticleSystem >();
		_initStartSize = _ps.startSize;
		_initLifetime = _ps.startLifetime;
	}

	public void Go()
	{
		enabled = true;
		_t = 0;
		_initSpeed = Random.Range (_minSpeed, _maxSpeed);
		transform.rotation = Random.rotation;
		// A random rotation of the vector (1,1,1) times r gives a random axis with magnitude r
		// times the square root of 3, applied in degrees per second by Rotate.
		_rotRate = Random.rotation * (Vector3.one * Random.Range(_minRotRate, _maxRotRate));
		ParticleSystem.EmissionModule em = _ps.emission;
		em.enabled = true;
		_ease = Interpolate.Ease(_sizeEase);
	}
	
	void Update ()
	{
		_t += Time.deltaTime;
		transform.Rotate (_rotRate * Time.deltaTime);
		// Speed falls linearly to zero; with _lifetime 2, at _t 1 it is half the starting speed.
		float speed = Mathf.Lerp (_initSpeed, 0, _t / _lifetime);
		transform.position += speed * transform.forward * Time.deltaTime;

		_ps.startSize = Mathf.Lerp(_initStartSize, _initStartSize * _finalSizeFactor, Interpolate.EaseStateless(_ease, _t / _lifetime));
		// With start lifetime 1 and factor 3, particles at _t equal to half of _lifetime get
		// lifetime 2.
		_ps.startLifetime = Mathf.Lerp(_initLifetime, _initLifetime * _finalLifetimeFactor, _t / _lifetime);

		// Lerp clamps past the end, so values hold their final sizes until emission stops here.
		if(_t > _lifetime)
		{
			enabled = false;
			ParticleSystem.EmissionModule em = _ps.emission;
			em.enabled = false;
		}
	}
}
