/*
 * Any entering collider sets the static flag of the first ticked colour, red before blue before
 * green, then destroys this object; the flags are shared by all instances.
 */
using UnityEngine;

public class TEMPKEY : MonoBehaviour
{
    public bool red, blue, green;
    public static bool RED = false, BLUE = false, GREEN = false;
    
    void OnTriggerEnter(Collider c)
    {
        if(red)
        {
            RED = true;
        } else if (blue)
        {
            BLUE = true;
        } else if (green)
        {
            GREEN = true;
        }
        Destroy(gameObject);
    }
}
