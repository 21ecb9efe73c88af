/*
 * Numbered tags naming JSON node kinds, from arrays and classes to typed values.
 */
using UnityEngine;
using System;

namespace SimpleJSON_Candy
{
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
