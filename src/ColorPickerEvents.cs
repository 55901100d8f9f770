/*
 * Declares UnityEvent subclasses that pass either a Color or three float values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color>
{

}

public class HSVChangedEvent : UnityEvent<float, float, float>
{

}
