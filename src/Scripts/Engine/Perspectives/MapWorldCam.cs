/*
 * Declares a map camera type that adds nothing to WorldCamBase.
 */
using UnityEngine;

public class MapWorldCam : WorldCamBase
{

}
