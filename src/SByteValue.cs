/*
 * Holds a signed byte. SetValue narrows numeric inputs with explicit casts and sends anything else
 * through Convert.ToSByte. Assign narrows each supported holder kind into the byte and copies the
 * source's tag. Clone returns a separate holder with the same value and tag.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class SByteValue : ValueBase
{
  private sbyte byteValue;

  public SByteValue()
  {
  }

  public sbyte GetByteValue() => this.byteValue;

  public void SetByteValue(sbyte byteValue) => this.byteValue = byteValue;

  [SpecialName]
  public override object GetValue() => this.GetByteValue();

  [SpecialName]
  public override void SetValue(object value)
  {
    // Each case first unboxes to the exact boxed type and then casts, because unboxing straight to
    // sbyte would accept only a boxed sbyte.
    switch (value)
    {
      case byte num:
        // In an unchecked context an out-of-range integer keeps only its low 8 bits, so 200
        // becomes -56 and 300 becomes 44.
        this.SetByteValue((sbyte) num);
        break;
      case short num:
        this.SetByteValue((sbyte) num);
        break;
      case int num:
        this.SetByteValue((sbyte) num);
        break;
      case long num:
        this.SetByteValue((sbyte) num);
        break;
      case ushort num:
        this.SetByteValue((sbyte) num);
        break;
      case uint num:
        this.SetByteValue((sbyte) num);
        break;
      case ulong num:
        this.SetByteValue((sbyte) num);
        break;
      case float num:
        this.SetByteValue((sbyte) num);
        break;
      case double num:
        this.SetByteValue((sbyte) num);
        break;
      default:
        // Unlike the casts above, Convert.ToSByte throws OverflowException for values outside
        // -128..127, parses strings, and turns null into 0; a boxed sbyte or decimal also lands
        // here.
        this.SetByteValue(Convert.ToSByte(value));
        break;
    }
  }

  public override ValueBase Clone()
  {
    SByteValue clone = new SByteValue()
    {
      byteValue = this.byteValue
    };
    clone.SetTag(this.GetTag());
    return clone;
  }

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.SByte;

  public override ValueBase Assign(ValueBase source)
  {
    this.SetTag(source.GetTag());
    switch (source.ValueKind())
    {
      case ValueKindCode.Double:
        this.SetByteValue((sbyte) ((DoubleValue) source).GetAmount());
        break;
      case ValueKindCode.Real:
        this.SetByteValue((sbyte) ((RealValue) source).GetReal());
        break;
      case ValueKindCode.Integer:
        this.SetByteValue((sbyte) ((IntegerSource) source).GetInteger());
        break;
      case ValueKindCode.Long:
        this.SetByteValue((sbyte) ((LongValue) source).GetLong());
        break;
      case ValueKindCode.Decimal:
        // An explicit decimal-to-sbyte cast drops the fraction (3.9m gives 3) and always throws
        // OverflowException when the result is out of range.
        this.SetByteValue((sbyte) ((DecimalValue) source).GetDecimal());
        break;
      case ValueKindCode.Short:
        this.SetByteValue((sbyte) ((ShortValue) source).GetShort());
        break;
      case ValueKindCode.SByte:
        this.SetByteValue(((SByteValue) source).GetByteValue());
        break;
      case ValueKindCode.Char:
        this.SetByteValue((sbyte) ((CharValue) source).GetChar());
        break;
      case ValueKindCode.UInt:
        this.SetByteValue((sbyte) ((UIntValue) source).GetUInt());
        break;
      case ValueKindCode.ULong:
        this.SetByteValue((sbyte) ((ULongValue) source).GetULong());
        break;
      case ValueKindCode.Pointer:
        // The pointer is cast to int first and then narrowed to a byte.
        this.SetByteValue((sbyte) (int) ((PointerValue) source).GetPointer());
        break;
      case ValueKindCode.Bool:
        // true stores 1 and false stores 0.
        this.SetByteValue(Convert.ToSByte(((BoolValue) source).GetFlag()));
        break;
      case ValueKindCode.Object:
        this.SetByteValue(Convert.ToSByte(((ObjectWrapper) source).GetObject()));
        break;
      case ValueKindCode.Opaque:
        this.SetByteValue(Convert.ToSByte((object) ((OpaqueValue) source).GetOpaque()));
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return this;
  }
}
