/*
 * Contract for anything that can be recoloured with a Color.
 */
using UnityEngine;

public interface IColorChanger 
{
    void ChangeColor (Color newColor);
}
