/*
 * Holds a single int for the value-holder family; Assign copies the source's tag and value but
 * accepts only another Int-kind holder, and Clone returns a separate holder with the same value
 * and tag.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class IntValue : ValueWrapper
{
  private int value;

  public IntValue()
  {
  }

  public int GetRevision() => this.value;

  public void SetRevision(int value) => this.value = value;

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.Int;

  public override ValueBase Assign(ValueBase source)
  {
    this.SetTag(source.GetTag());
    switch (source.ValueKind())
    {
      case ValueKindCode.Int:
        // Other kinds, even numeric ones, are refused with ArgumentOutOfRangeException rather than
        // converted.
        this.SetRevision(((IntValue) source).GetRevision());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return this;
  }

  public override ValueBase Clone()
  {
    IntValue clone = new IntValue()
    {
      value = this.value
    };
    clone.SetTag(this.GetTag());
    return clone;
  }
}
