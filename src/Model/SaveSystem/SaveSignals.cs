/*
 * Declares the signal that requests model serialization, carrying a string, an int, the actor
 * manager and a save mode.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class SerializeModelSignal : Signal<string, int, IActorManager, SaveMode> { }
