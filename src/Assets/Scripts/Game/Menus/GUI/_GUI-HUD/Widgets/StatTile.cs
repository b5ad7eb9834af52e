/*
 * Fills a stat tile: both localized labels get their keys, and the number is rounded and shown
 * either on its own or inserted into the format string's first placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatTile : MonoBehaviour 
{
    [SerializeField] private LangText _text;
    [SerializeField] private LangText _subtext;
    [SerializeField] private Text _stat;

    public void Set(string kObj, string kName, float s, string sFmt = null, string[] fields = null, 
        string subObj = null, string subName = null)
    {
        _text.Set(kObj, kName, fields);
        _subtext.Set(subObj, subName);
        if(sFmt != null) {
            _stat.text = string.Format(sFmt, Mathf.Round(s).ToString());
        } else {
            _stat.text = Mathf.Round(s).ToString();
        }
    }
}
