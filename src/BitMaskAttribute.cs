/*
 * Unity property attribute that stores the Type passed to its constructor.
 */
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
    public Type propType;
    public BitMaskAttribute(Type aType) { propType = aType; }
}
