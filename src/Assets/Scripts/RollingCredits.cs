/*
 * Scrolls this RectTransform upward at a fixed rate and fires an event once the scrolled distance
 * exceeds its own height. On awake, it reads a JSON list of names, shuffles it and spawns one text
 * tile per name under a grid. Reset restores the starting position and clears the distance and
 * done flag so the roll can run and fire again.
 */
using UnityEngine;
using Newtonsoft.Json;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class RollingCredits : MonoBehaviour 
{
	[SerializeField]
	private float _rate;

	[SerializeField]
	private UnityEvent _onDone;

	private Vector2 _initPos;

	[SerializeField]
	private Transform _thanksGrid;

	[SerializeField]
	private Text _thanksTile;

	[SerializeField]
	private TextAsset _thanksList;
	private string[] _thanks;

	private RectTransform _rt;
	private float _distance;
	private bool _done;

	private void Awake()
	{
		_rt = GetComponent<RectTransform>();
		_initPos = _rt.anchoredPosition;

        _thanks = JsonConvert.DeserializeFile <string[]>(_thanksList);

        // Fisher-Yates shuffle: each slot swaps with a random slot from itself to the end, since
        // the integer Range excludes its upper bound.
        for (int i = 0; i < _thanks.Length; ++i)
        {
            int rndIndx = UnityEngine.Random.Range(i, _thanks.Length);
            string temp = _thanks[rndIndx];
            _thanks[rndIndx] = _thanks[i];
            _thanks[i] = temp;
        }

        foreach (string name in _thanks)
        {
			Text prefab = Instantiate(_thanksTile);
			prefab.text = name;
			prefab.transform.SetParent(_thanksGrid, false);
		}
	}
	
	private void Update()
	{
		_distance += _rate*Time.deltaTime;
		

		_rt.anchoredPosition += new Vector2(0f, _rate*Time.deltaTime);
		if (!_done)
		{
			if(_distance > _rt.rect.height)
			{
				_onDone.Invoke();
				_done = true;
			}
		}
	}
	
	public void Reset()
	{
		if(_rt)
		_rt.anchoredPosition = _initPos;
		_done = false;
		_distance = 0;
	}
}
