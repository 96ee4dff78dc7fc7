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

  public void SetNullable(bool e) => this.nullable = e;

  public bool GetReadOnly() => this.readOnly;

  public void SetReadOnly(bool e) => this.readOnly = e;

  public ItemNode GetPrimaryItem() => this.primaryItem;

  public void SetPrimaryItem(ItemNode e) => this.primaryItem = e;

  public string GetLabel() => this.label;

  public void SetLabel(string e) => this.label = e;

  public ItemNode[] GetItems() => this.items;

  /// <summary>
  /// The array is stored by reference, so later changes to the caller's array show through
  /// GetItems; extra items behave the same way.
  /// </summary>
  public void SetItems(ItemNode[] e) => this.items = e;

  public ItemNode[] GetExtraItems() => this.extraItems;

  public void SetExtraItems(ItemNode[] e) => this.extraItems = e;

  public ItemNode GetFallbackItem() => this.fallbackItem;

  public void SetFallbackItem(ItemNode e) => this.fallbackItem = e;

  [SpecialName]
  public override ObjectCategory Category() => ObjectCategory.Composite;
}
