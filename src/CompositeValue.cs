/*
 * Data holder that reports the Composite category and keeps two flags, a label, a primary and a
 * fallback item, and two item arrays, with no checks beyond the default values false and null.
 */
using System.Runtime.CompilerServices;

internal sealed class CompositeValue : ObjectBase
{
  private bool nullable;
  private bool readOnly;
  private ItemNode primaryItem;
  private string label;
  private ItemNode[] items;
  private ItemNode[] extraItems;
  private ItemNode fallbackItem;

  public CompositeValue()
  {
  }

  public bool GetNullable() => this.nullable;

  public void SetNullable(bool nullable) => this.nullable = nullable;

  public bool GetReadOnly() => this.readOnly;

  public void SetReadOnly(bool readOnly) => this.readOnly = readOnly;

  public ItemNode GetPrimaryItem() => this.primaryItem;

  public void SetPrimaryItem(ItemNode primaryItem) => this.primaryItem = primaryItem;

  public string GetLabel() => this.label;

  public void SetLabel(string label) => this.label = label;

  public ItemNode[] GetItems() => this.items;

  /// <summary>
  /// The array is stored by reference, so later changes to the caller's array show through
  /// GetItems; extra items behave the same way.
  /// </summary>
  public void SetItems(ItemNode[] items) => this.items = items;

  public ItemNode[] GetExtraItems() => this.extraItems;

  public void SetExtraItems(ItemNode[] extraItems) => this.extraItems = extraItems;

  public ItemNode GetFallbackItem() => this.fallbackItem;

  public void SetFallbackItem(ItemNode fallbackItem) => this.fallbackItem = fallbackItem;

  [SpecialName]
  public override ObjectCategory Category() => ObjectCategory.Composite;
}
