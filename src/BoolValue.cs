/*
 * Holds a yes/no flag. SetValue and Assign turn numbers and other holder kinds into it through
 * Convert.ToBoolean and copy the source's tag. Clone returns a separate holder with the same flag
 * and tag.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class BoolValue : ValueBase
{
  private bool flag;

  public BoolValue()
  {
  }

  public bool GetFlag() => this.flag;

  public void SetFlag(bool flag) => this.flag = flag;

  [SpecialName]
  public override object GetValue() => this.GetFlag();

  /// <summary>
  /// Convert.ToBoolean gives false for null, reads "True" or "False" text in any letter case, and
  /// treats any nonzero number as true.
  /// </summary>
  [SpecialName]
  public override void SetValue(object value) => this.SetFlag(Convert.ToBoolean(value));

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.Bool;

  public override ValueBase Assign(ValueBase source)
  {
    this.SetTag(source.GetTag());
    switch (source.ValueKind())
    {
      case ValueKindCode.Integer:
        // Zero gives false and any other value gives true, so -1 and 2 both store true.
        this.SetFlag(Convert.ToBoolean(((IntegerSource) source).GetInteger()));
        break;
      case ValueKindCode.Long:
        this.SetFlag(Convert.ToBoolean(((LongValue) source).GetLong()));
        break;
      case ValueKindCode.Decimal:
        this.SetFlag(Convert.ToBoolean(((DecimalValue) source).GetDecimal()));
        break;
      case ValueKindCode.Short:
        this.SetFlag(Convert.ToBoolean(((ShortValue) source).GetShort()));
        break;
      case ValueKindCode.SByte:
        this.SetFlag(Convert.ToBoolean(((SByteValue) source).GetByteValue()));
        break;
      case ValueKindCode.Char:
        this.SetFlag(Convert.ToBoolean((int) ((CharValue) source).GetChar()));
        break;
      case ValueKindCode.UInt:
        this.SetFlag(Convert.ToBoolean(((UIntValue) source).GetUInt()));
        break;
      case ValueKindCode.ULong:
        this.SetFlag(Convert.ToBoolean(((ULongValue) source).GetULong()));
        break;
      case ValueKindCode.Pointer:
        // Pointer, reference and opaque values are boxed and passed to the object overload, which
        // throws InvalidCastException unless the boxed type implements IConvertible.
        this.SetFlag(Convert.ToBoolean((object) ((PointerValue) source).GetPointer()));
        break;
      case ValueKindCode.Reference:
        this.SetFlag(Convert.ToBoolean((object) ((ReferenceValue) source).GetReference()));
        break;
      case ValueKindCode.Bool:
        // Copied as is, with no conversion.
        this.SetFlag(((BoolValue) source).GetFlag());
        break;
      case ValueKindCode.Object:
        this.SetFlag(Convert.ToBoolean(((ObjectWrapper) source).GetObject()));
        break;
      case ValueKindCode.Opaque:
        this.SetFlag(Convert.ToBoolean((object) ((OpaqueValue) source).GetOpaque()));
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return this;
  }

  public override ValueBase Clone()
  {
    BoolValue clone = new BoolValue()
    {
      flag = this.flag
    };
    clone.SetTag(this.GetTag());
    return clone;
  }
}
