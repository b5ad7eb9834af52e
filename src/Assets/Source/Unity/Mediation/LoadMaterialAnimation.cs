/*
 * Animates a float property on every child mesh material with a given name, sweeping it from _minX
 * to _maxX and jumping back.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadMaterialAnimation : MonoBehaviour
{
	[SerializeField] string _materialName;
	[SerializeField] string _floatField;
	[SerializeField] float _speed;
	[SerializeField] float _minX;
	[SerializeField] float _maxX;

	float _t;
	List< Material > _mats = new List< Material >();

	void Start()
	{
		foreach(MeshRenderer smr in GetComponentsInChildren< MeshRenderer >(true))
		{
			// Names are matched on shared materials, but the per-renderer copies from materials
			// are stored, so only this object changes.
			Material[] mats = smr.sharedMaterials;
			for(int i=0; i<mats.Length; i++)
				if(mats[i].name == _materialName)
					_mats.Add(smr.materials[i]);
		}
	}

	void Update()
	{
		// A sawtooth: speed 0.5 ramps over two seconds, then restarts at the minimum.
		_t += Time.deltaTime * _speed;
		if(_t > 1)
			_t = 0;
		for(int i=0; i<_mats.Count; i++)
			_mats[i].SetFloat(_floatField, Mathf.Lerp(_minX, _maxX, _t));
	}
}
