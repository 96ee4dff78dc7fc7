/*
 * Stores a captured field value and the reflected field it came from, as a value source of the
 * Field kind. CopyFrom and Clone both carry over the tag and both saved members.
 */
using System;
using System.Reflection;

internal sealed class FieldSnapshot : ReadOnlyValueBase
{
    private object savedValue;
    private FieldInfo savedField;

    public object GetSavedValue()
    {
        return savedValue;
    }
    public void SetSavedValue(object value)
    {
        savedValue = value;
    }
    public FieldInfo GetSavedField()
    {
        return savedField;
    }
    public void SetSavedField(FieldInfo field)
    {
        savedField = field;
    }

    public override ValueKind Kind
    {
        get { return ValueKind.Field; }
    }
    public override ValueSource CopyFrom(ValueSource source)
    {
        // The tag is copied before the kind check, so a source of any other kind throws after this
        // instance's tag has already changed.
        SetTag(source.GetTag());

        var kind = source.Kind;
        if (kind == ValueKind.Field)
        {
            SetSavedValue(((FieldSnapshot)source).GetSavedValue());
            SetSavedField(((FieldSnapshot)source).GetSavedField());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override ValueSource Clone()
    {
        // The clone shares the same value object and FieldInfo references rather than copying
        // them.
        var obj = new FieldSnapshot();
        obj.SetSavedValue(savedValue);
        obj.SetSavedField(savedField);
        obj.SetTag(GetTag());
        return obj;
    }
}
