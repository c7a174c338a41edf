/*
 * Pairs a currency type with a signed 64-bit amount as an immutable value, using a VOID currency
 * to mark an empty or unusable result. Adding or subtracting two counts of the same currency
 * combines their amounts. Mixing currencies follows the VOID rules in the operators, and
 * converting a null IdWithLong gives Void.
 */
using System;
using BattleMechs.Client.Message;

public struct CurrencyCount : IEquatable<CurrencyCount>
{
    /// <summary>
    /// Sentinel currency behind Void, and what the operators check to recognise an empty operand.
    /// </summary>
    private readonly static Price.CurrencyType VoidCurrency = Price.CurrencyType.Generic("VOID");

    public readonly static CurrencyCount Void = new CurrencyCount(VoidCurrency, 0);

    public readonly Price.CurrencyType CurrencyType;
    public readonly long Count;

    public CurrencyCount(Price.CurrencyType currencyType, long count)
    {
        CurrencyType = currencyType;
        Count = count;
    }

    public static implicit operator CurrencyCount(IdWithLong value)
    {
        if (value == null)
        {
            return Void;
        }

        var currency = Price.CurrencyType.Generic(value.id);
        return new CurrencyCount(currency, value.value);
    }

    public static CurrencyCount operator +(CurrencyCount left, CurrencyCount right)
    {
        if (left.CurrencyType == right.CurrencyType)
        {
            return new CurrencyCount(left.CurrencyType, left.Count + right.Count);
        }

        // Mixed currencies: a VOID operand acts as zero, so Void + 5 gold gives 5 gold, while two
        // different real currencies give Void.
        if (left.CurrencyType == VoidCurrency)
        {
            return right;
        }

        if (right.CurrencyType == VoidCurrency)
        {
            return left;
        }

        return Void;
    }

    public static CurrencyCount operator -(CurrencyCount left, CurrencyCount right)
    {
        if (left.CurrencyType == right.CurrencyType)
        {
            return new CurrencyCount(left.CurrencyType, left.Count - right.Count);
        }

        // Unlike addition, a VOID left side yields Void, so Void - 5 gold is Void, while 5 gold -
        // Void stays 5 gold.
        if (left.CurrencyType == VoidCurrency)
        {
            return Void;
        }

        if (right.CurrencyType == VoidCurrency)
        {
            return left;
        }

        return Void;
    }

    public bool IsVoid
    {
        // True only for the VOID currency with a count of zero; a VOID count holding any other
        // amount is not void.
        get { return Equals(Void); }
    }

    public bool Equals(CurrencyCount other)
    {
        return CurrencyType.Equals(other.CurrencyType) && Count == other.Count;
    }

    public override bool Equals(object obj)
    {
        return obj is CurrencyCount && Equals((CurrencyCount) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;
            hash = hash * 23 + CurrencyType.GetHashCode();
            hash = hash * 23 + Count.GetHashCode();
            return hash;
        }
    }
}
