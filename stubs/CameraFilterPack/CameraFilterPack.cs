// Stand-in for Camera Filter Pack: the filter components that src switches on and off
using UnityEngine;

public class CameraFilterPack_FX_Glitch1 : MonoBehaviour
{
}

public class CameraFilterPack_TV_Posterize : MonoBehaviour
{
}
