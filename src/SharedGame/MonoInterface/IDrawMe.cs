/*
 * Anything drawable inside a given Rect at a given font size.
 */
using UnityEngine;

public interface IDrawMe {

	void Display(Rect boundingBox, int fontSize);
	
}
