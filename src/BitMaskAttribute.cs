using System;
using UnityEngine;

/// <summary>
/// Holds a type in propType, applied to serialized fields.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
    public System.Type propType;
    public BitMaskAttribute(System.Type aType) { propType = aType; }
}
