using System;
using System.Runtime.CompilerServices;

internal sealed class DoubleValue : ValueBase
{
  private double amount;

  public DoubleValue()
  {
  }

  public double GetAmount() => this.amount;

  public void SetAmount(double amount) => this.amount = amount;

  [SpecialName]
  public override object GetValue() => this.GetAmount();

  [SpecialName]
  public override void SetValue(object value) => this.SetAmount(Convert.ToDouble(value));

  public override ValueBase Clone()
  {
    DoubleValue clone = new DoubleValue()
    {
      amount = this.amount
    };
    clone.SetTag(this.GetTag());
    return clone;
  }

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.Double;

  public override ValueBase Assign(ValueBase source)
  {
    this.SetTag(source.GetTag());
    switch (source.ValueKind())
    {
      case ValueKindCode.Double:
        this.SetAmount(((DoubleValue) source).GetAmount());
        break;
      case ValueKindCode.Real:
        this.SetAmount(((RealValue) source).GetReal());
        break;
      case ValueKindCode.Integer:
        this.SetAmount(((IntegerSource) source).GetInteger());
        break;
      case ValueKindCode.Long:
        // A long or ulong larger than 2^53 may not fit exactly, so the nearest double is stored.
        this.SetAmount(((LongValue) source).GetLong());
        break;
      case ValueKindCode.Decimal:
        this.SetAmount(((DecimalValue) source).GetDecimal());
        break;
      case ValueKindCode.Short:
        this.SetAmount(((ShortValue) source).GetShort());
        break;
      case ValueKindCode.SByte:
        this.SetAmount(((SByteValue) source).GetByteValue());
        break;
      case ValueKindCode.Char:
        // A char is widened to its UTF-16 code, so 'A' stores 65.0.
        this.SetAmount(((CharValue) source).GetChar());
        break;
      case ValueKindCode.UInt:
        this.SetAmount(((UIntValue) source).GetUInt());
        break;
      case ValueKindCode.ULong:
        this.SetAmount(((ULongValue) source).GetULong());
        break;
      case ValueKindCode.Object:
        // Unlike SetValue, this unboxes directly: the wrapped object must be a boxed double, and a
        // boxed int or any other type throws InvalidCastException.
        this.SetAmount((double) ((ObjectWrapper) source).GetObject());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return this;
  }
}
