/// <summary>
/// Holds a 64-bit integer as a BindVar of kind Int64, with a rank that Clone and AssignFrom carry
/// along. SetValueObject takes any boxed value and AssignFrom takes another BindVar, both narrowing
/// the source into a long through casts or System.Convert.
/// </summary>
internal sealed class Int64Variant : BindVar
{
    private long value;
    public Int64Variant()
    {
    }
    public long GetValue()
    {
        return value;
    }
    public void SetValue(long inValue)
    {
        value = inValue;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValueObject()
    {
        // Returns the long boxed as an object.
        return GetValue();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValueObject(object inValue)
    {
        if (inValue is ulong)
        {
            // An ulong above long.MaxValue wraps into a negative value when the cast is unchecked.
            SetValue((long)(ulong)inValue);
        }
        else if (inValue is float)
        {
            // Casting a float or double to long truncates toward zero: 2.9 becomes 2 and -2.9
            // becomes -2.
            SetValue((long)(float)inValue);
        }
        else if (inValue is double)
        {
            SetValue((long)(double)inValue);
        }
        else
        {
            // Other values go through System.Convert, which rounds a decimal to the nearest even
            // integer (2.5m becomes 2), parses a string, turns null into 0 and throws for values
            // it cannot convert.
            SetValue(System.Convert.ToInt64(inValue));
        }
    }
    public override BindVar Clone()
    {
        Int64Variant copy = new Int64Variant();
        copy.SetValue(value);
        // The copy keeps both the value and the rank.
        copy.SetRank(GetRank());
        return copy;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public override BindVarType GetKind()
    {
        return BindVarType.Int64;
    }
    public override BindVar AssignFrom(BindVar inVar)
    {
        // The rank is copied before the value, so it changes even when the conversion below
        // throws.
        SetRank(inVar.GetRank());
        switch (inVar.GetKind())
        {
            case BindVarType.Bool:
                // A bool becomes 1 for true and 0 for false.
                SetValue(System.Convert.ToByte(((BindVarTypeBool)inVar).GetValue()));
                break;
            case BindVarType.Char:
                // A char is stored as its numeric code.
                SetValue(((BindVarTypeChar)inVar).GetValue());
                break;
            case BindVarType.Date:
                SetValue(((BindVarTypeDate)inVar).GetValue());
                break;
            case BindVarType.DateTime:
                SetValue(((BindVarTypeDateTime)inVar).GetValue());
                break;
            case BindVarType.Decimal:
                SetValue(((BindVarTypeDecimal)inVar).GetValue());
                break;
            case BindVarType.Double:
                SetValue(((BindVarTypeDouble)inVar).GetValue());
                break;
            case BindVarType.Error:
                SetValue(((BindVarTypeError)inVar).GetValue());
                break;
            case BindVarType.Int64:
                SetValue(((Int64Variant)inVar).GetValue());
                break;
            case BindVarType.Int8:
                SetValue((long)((BindVarTypeInt8)inVar).GetValue());
                break;
            case BindVarType.Object:
                SetValue(System.Convert.ToInt64(((BindVarTypeObject)inVar).GetValue()));
                break;
            case BindVarType.String:
                SetValue(System.Convert.ToInt64(((BindVarTypeString)inVar).GetValue()));
                break;
            case BindVarType.PtrIntPtr:
                SetValue((long)((BindVarTypePtrIntPtr)inVar).GetValue());
                break;
            case BindVarType.PtrUIntPtr:
                // Passing through ulong keeps the full bit pattern, so addresses above
                // long.MaxValue come out negative.
                SetValue((long)(ulong)((BindVarTypePtrUIntPtr)inVar).GetValue());
                break;
            case BindVarType.Int16:
                SetValue((long)((BindVarTypeInt16)inVar).GetValue());
                break;
            case BindVarType.Byte:
                SetValue((long)((BindVarTypeByte)inVar).GetValue());
                break;
            default:
                // Kinds without a case here are rejected.
                throw new System.ArgumentOutOfRangeException();
        }
        // Returns this instance so calls can be chained.
        return this;
    }
}
