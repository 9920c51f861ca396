// Replacement for the HSV colour picker, written from the game's calls: a colour that reports its changes.
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }

public class ColorPicker : MonoBehaviour
{
    Color color;
    public ColorChangedEvent onValueChanged = new ColorChangedEvent();
    public Color CurrentColor { get => color; set { if (color == value) return; color = value; onValueChanged.Invoke(value); } }
}
