using UnityEngine;

// Debug pixelation effect on a camera, switched by TogglePixelCmd; nothing is drawn here, so it only holds its enabled state.
public class PixelImageEffect : MonoBehaviour { }
