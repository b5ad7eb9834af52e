/*
 * Swaps a light between a configured colour and intensity and the values it had on Awake.
 */
using UnityEngine;

[RequireComponent (typeof(Light))]
public class ChangeLight : MonoBehaviour
{
	[SerializeField] Color _colour;
	[SerializeField] float _intensity;

	Color _initCol;
	float _initInt;
	
	Light _l;

	void Awake()
	{
		_l = GetComponent< Light >();
		_initCol = _l.color;
		_initInt = _l.intensity;
	}

	public void Change(bool on)
	{
		_l.color = on ? _colour : _initCol;
		_l.intensity = on ? _intensity : _initInt;
	}
}
