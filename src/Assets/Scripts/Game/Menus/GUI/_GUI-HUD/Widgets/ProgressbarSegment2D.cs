/*
 * A segment shown as two alternative objects: switching activates one and hides the other. Its
 * colour lives on the Image of the on object, which the setter fetches the first time it runs; the
 * getter reads that same cached Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarSegment2D : ProgressBarSegment 
{
    [SerializeField] private GameObject _on;
    [SerializeField] private GameObject _off;

    private Image _img;

    public override void Switch(bool on)
    {
        if(on) {
            _off.gameObject.SetActive(false);
            _on.gameObject.SetActive(true);
        } else {
            _on.gameObject.SetActive(false);
            _off.gameObject.SetActive(true);
        }
    }

    public override Color col { 
        get { return _img.color; }
        set 
        {
            if(_img == null)
                _img = _on.GetComponent<Image>();
            _img.color = value;
        }
    }
}
