/// <summary>
/// Abstract ValueSource base that reports itself read-only; reading and writing both throw
/// InvalidOperationException unless a subclass overrides them.
/// </summary>
internal abstract class ReadOnlyValueBase : ValueSource
{
    protected ReadOnlyValueBase()
    {
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValue() => throw new System.InvalidOperationException();

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(object value) => throw new System.InvalidOperationException();

    [System.Runtime.CompilerServices.SpecialName]
    public override bool IsReadOnly() => true;
}
