/// <summary>
/// Quantizes floats to bitCount-bit unsigned integers and back, scaling a normalized 0..1 value by
/// 2^bitCount−1. For example, 0.5 with 8 bits gives (uint)127.5 = 127, which reads back as 127/255
/// ≈ 0.498. ToUint takes the inverse range and FromUint takes the range.
/// </summary>
public class FloatConvert {
    public static uint NormalizedToUint(float value, int bitCount)
    {
        return (uint)(value * ((1 << bitCount) - 1));
    }

    public static float NormalizedFromUint(uint value, int bitCount)
    {
        return (float)value / ((1 << bitCount) - 1);
    }

    public static uint ToUint(float value, float min, float invRange, int bitCount)
    {
        return NormalizedToUint((value - min) * invRange, bitCount);
    }

    public static float FromUint(uint value, float min, float range, int bitCount)
    {
        return NormalizedFromUint(value, bitCount) * range + min;
    }
}
