/*
 * Data holder for a start and an end integer that reports the Range category; the setters accept
 * any pair without checking their order.
 */
using System.Runtime.CompilerServices;

internal sealed class RangeValue : ObjectBase
{
  private int rangeStart;
  private int rangeEnd;

  public RangeValue()
  {
  }

  public int GetRangeStart() => this.rangeStart;

  public void SetRangeStart(int rangeStart) => this.rangeStart = rangeStart;

  public int GetRangeEnd() => this.rangeEnd;

  public void SetRangeEnd(int rangeEnd) => this.rangeEnd = rangeEnd;

  [SpecialName]
  public override ObjectCategory Category() => ObjectCategory.Range;
}
