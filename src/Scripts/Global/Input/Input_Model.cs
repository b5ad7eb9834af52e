/*
 * An empty class implementing IInput_Model, with no members of its own.
 */
using strange.extensions.signal.impl;

public class Input_Model: IInput_Model
{
}
