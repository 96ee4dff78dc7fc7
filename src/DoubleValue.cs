using System;
using System.Runtime.CompilerServices;

internal sealed class DoubleValue : ValueBase
{
  private double amount;

  public DoubleValue()
  {
  }

  public double GetAmount() => this.amount;

  public void SetAmount(double e) => this.amount = e;

  [SpecialName]
  public override object GetValue() => (object) this.GetAmount();

  [SpecialName]
  public override void SetValue(object e) => this.SetAmount(Convert.ToDouble(e));

  public override ValueBase Clone()
  {
    DoubleValue clone = new DoubleValue()
    {
      amount = this.amount
    };
    clone.SetTag(this.GetTag());
    return (ValueBase) clone;
  }

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.Double;

  public override ValueBase Assign(ValueBase e)
  {
    this.SetTag(e.GetTag());
    switch (e.ValueKind())
    {
      case ValueKindCode.Double:
        this.SetAmount(((DoubleValue) e).GetAmount());
        break;
      case ValueKindCode.Real:
        this.SetAmount(((RealValue) e).GetReal());
        break;
      case ValueKindCode.Integer:
        this.SetAmount(((IntegerSource) e).GetInteger());
        break;
      case ValueKindCode.Long:
        // A long or ulong larger than 2^53 may not fit exactly, so the nearest double is stored.
        this.SetAmount(((LongValue) e).GetLong());
        break;
      case ValueKindCode.Decimal:
        this.SetAmount(((DecimalValue) e).GetDecimal());
        break;
      case ValueKindCode.Short:
        this.SetAmount(((ShortValue) e).GetShort());
        break;
      case ValueKindCode.SByte:
        this.SetAmount((double) ((SByteValue) e).GetByteValue());
        break;
      case ValueKindCode.Char:
        // A char is widened to its UTF-16 code, so 'A' stores 65.0.
        this.SetAmount(((CharValue) e).GetChar());
        break;
      case ValueKindCode.UInt:
        this.SetAmount(((UIntValue) e).GetUInt());
        break;
      case ValueKindCode.ULong:
        this.SetAmount(((ULongValue) e).GetULong());
        break;
      case ValueKindCode.Object:
        // Unlike SetValue, this unboxes directly: the wrapped object must be a boxed double, and a
        // boxed int or any other type throws InvalidCastException.
        this.SetAmount((double) ((ObjectWrapper) e).GetObject());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return (ValueBase) this;
  }
}
