/*
 * Holds a text value. GetValue and SetValue expose it as an object, Assign takes the tag and text
 * from a String- or Object-kind holder, and Clone makes a separate holder with the same string and
 * tag.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class StringValue : ValueBase
{
  private string text;

  public StringValue()
  {
  }

  public string GetText() => this.text;

  public void SetText(string e) => this.text = e;

  [SpecialName]
  public override object GetValue() => (object) this.GetText();

  /// <summary>
  /// The cast converts nothing: a non-string object throws InvalidCastException, and null is stored
  /// as null.
  /// </summary>
  [SpecialName]
  public override void SetValue(object e) => this.SetText((string) e);

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.String;

  public override ValueBase Assign(ValueBase e)
  {
    this.SetTag(e.GetTag());
    switch (e.ValueKind())
    {
      case ValueKindCode.Object:
        // The wrapped object must itself be a string or null, since no ToString conversion
        // happens.
        this.SetText((string) ((ObjectWrapper) e).GetObject());
        break;
      case ValueKindCode.String:
        this.SetText(((StringValue) e).GetText());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return (ValueBase) this;
  }

  public override ValueBase Clone()
  {
    StringValue clone = new StringValue()
    {
      text = this.text
    };
    clone.SetTag(this.GetTag());
    return (ValueBase) clone;
  }
}
