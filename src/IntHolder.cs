/// <summary>
/// A mutable box around one int, read and written through methods.
/// </summary>
internal sealed class IntHolder
{
    private int value;
    public IntHolder()
    {
    }
    public int GetValue()
    {
        return value;
    }
    public void SetValue(int InValue)
    {
        this.value = InValue;
    }
}
