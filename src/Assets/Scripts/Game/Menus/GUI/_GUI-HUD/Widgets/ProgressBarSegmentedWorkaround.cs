using UnityEngine;

/// <summary>
/// Workaround for a Unity quirk in which Awake is
/// not called unless the object is enabled at creation,
/// and cannot register components after activation
/// </summary>
public class ProgressBarSegmentedWorkaround : MonoBehaviour 
{
    public ProgressBarSegmented pbs;

    private void Update()
    {
        if(pbs.gameObject.activeSelf)
        {
            pbs.gameObject.SetActive(false); // call pbs Awake
        } else {
            pbs.gameObject.SetActive(true);
            Destroy(this);
        }
    }
}
