/*
 * Reinterprets one 32-bit pattern as an int, a uint or a float. All three fields share offset 0,
 * so a value written through one constructor is read back bit for bit through another field. For
 * example, ToInt(1.0f) returns 1065353216 (0x3F800000).
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Helper for converting floats from and to uint and int types
/// DEPRECATED: use FloatConvert
/// </summary>
[StructLayout(LayoutKind.Explicit)]
[Obsolete]
public struct BitConverter32 {
    [FieldOffset(0)]
    public readonly int intValue;
    [FieldOffset(0)]
    public readonly uint uintValue;
    [FieldOffset(0)]
    public readonly float floatValue;

    public BitConverter32(int value)
    {
        // Assigning a default value first counts as assigning every field, which C# requires
        // before a struct constructor returns.
        this = new BitConverter32();
        intValue = value;
    }

    public BitConverter32(uint value)
    {
        this = new BitConverter32();
        uintValue = value;
    }

    public BitConverter32(float value)
    {
        this = new BitConverter32();
        floatValue = value;
    }

    public static float ToFloat(int value)
    {
        return new BitConverter32(value).floatValue;
    }

    public static float ToFloat(uint value)
    {
        return new BitConverter32(value).floatValue;
    }

    public static int ToInt(float value)
    {
        return new BitConverter32(value).intValue;
    }

    public static uint ToUint(float value)
    {
        return new BitConverter32(value).uintValue;
    }
}
