using UnityEngine;

// Base of the Xbox One platform manager (XB1_TELDANEX holds only scene and prefab names).
public class XB1_BaseManager : MonoBehaviour { }
