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

  public void SetText(string text) => this.text = text;

  [SpecialName]
  public override object GetValue() => this.GetText();

  /// <summary>
  /// The cast converts nothing: a non-string object throws InvalidCastException, and null is stored
  /// as null.
  /// </summary>
  [SpecialName]
  public override void SetValue(object value) => this.SetText((string) value);

  [SpecialName]
  public override ValueKindCode ValueKind() => ValueKindCode.String;

  public override ValueBase Assign(ValueBase source)
  {
    this.SetTag(source.GetTag());
    switch (source.ValueKind())
    {
      case ValueKindCode.Object:
        // The wrapped object must itself be a string or null, since no ToString conversion
        // happens.
        this.SetText((string) ((ObjectWrapper) source).GetObject());
        break;
      case ValueKindCode.String:
        this.SetText(((StringValue) source).GetText());
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
    return this;
  }

  public override ValueBase Clone()
  {
    StringValue clone = new StringValue()
    {
      text = this.text
    };
    clone.SetTag(this.GetTag());
    return clone;
  }
}
