/*
 * Fills in a loading screen: level caption, sublevel name, a random tip and a row of numbered
 * sublevel markers with the current one flagged. The chosen tip lives in static fields, so it
 * persists across Load calls until Clear resets it and hides the first Canvas found in this
 * object's hierarchy. A negative level shows a blank caption and hides the marker bar instead.
 * Update tracks the highest static loadPercent seen, but the percent text always ends up empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
	public static float loadPercent = 0;
	private float _lastLoadPercent = -1;
	
    [SerializeField]
    private LangText _load;
    
    [SerializeField]
    private LangText _name;

    [SerializeField]
    private LangText _tip;
    
    [SerializeField]
    private GameObject _bar;

    [SerializeField]
    private Text _percent;

    [SerializeField]
    private GameObject _sublevelNumPrefab;

    /// <summary>
    /// {0} is the state suffix (done, next or none), {1} the sublevel index, {2} the cursor text;
    /// next, 2, ^ gives &lt;load_next&gt;2&lt;/load_next&gt; and a second line
    /// &lt;load_cursor&gt;^&lt;/load_cursor&gt;.
    /// </summary>
    private const string FMT = "<load_{0}>{1}</load_{0}>\n<load_cursor>{2}</load_cursor>";
    
	private void Update()
	{
		if (loadPercent == 0)
		{
			_percent.text = string.Empty;
		}
		else if (loadPercent > _lastLoadPercent)
		{
			_lastLoadPercent = loadPercent;
		}
		_percent.text = string.Empty;
	}

    private static string _tipKey;

    private static string[] _tipFields;

    public void Load(int level, int totalLevels, string name)
    {
        gameObject.SetActive(true);
        if (level >= 0)
        {
            _load.Set("loading", "level", new[] { level.ToString() }, string.Empty);
            _name.Set("sublevels", string.IsNullOrEmpty(name) ? SceneManager.GetActiveScene().name : name, null, string.Empty);

            if (_tipKey == null)
            {
                // About a 1% chance picks one of seven hidden tips, hidden_0 to hidden_6;
                // otherwise a tip 0 to 10 is picked, and tips 4 and 6 get one field value each.
                if (Random.Range(0f, 1f) <= 0.01f)
                {
                    int id = Random.Range(0, 7);
                    _tipKey = "hidden_" + id;
                }
                else
                {
                    int id = Random.Range(0, 11);
                    switch (id)
                    {
                        case 4:
                            _tipFields = new[] { "[FIREMODE1]" };
                            break;

                        case 6:
                            _tipFields = new[] { "[FIRE2]" };
                            break;
                    }
                    _tipKey = id.ToString();
                }
            }
            _tip.Set("loading", _tipKey, _tipFields, string.Empty);

            _bar.SetActive(true);
            // One marker per sublevel: indices below level are done, the current one gets the ^
            // cursor, later ones are none.
            for (int i = 0; i < totalLevels; ++i)
            {
                Text text = Instantiate<GameObject>(_sublevelNumPrefab).GetComponent<Text>();
                text.transform.SetParent(_bar.transform, false);
                if (i < level)
                {
                    text.text = string.Format(FMT, "done", i, " ");
                }
                else if (i == level)
                {
                    text.text = string.Format(FMT, "next", i, "^");
                }
                else
                {
                    text.text = string.Format(FMT, "none", i, " ");
                }
            }
        }
        else
        {
            _bar.SetActive(false);
            _load.Set("loading", "blank", null, string.Empty);
            _name.Clear();
        }

        // Resets progress tracking so the next load starts from zero.
        _lastLoadPercent = -1;
        loadPercent = 0;
        _percent.text = string.Empty;
    }

    public void Clear()
    {
        GetComponentInChildren<Canvas>().gameObject.SetActive(false);
        _tipKey = null;
        _tipFields = null;
    }
}
