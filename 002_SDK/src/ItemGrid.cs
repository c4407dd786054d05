/*
 * Stores CorrectionCurve items in a jagged grid that grows on demand. Touched rows are created,
 * and short rows are padded with null when an item is set past their end.
 */
using System.Collections.Generic;

internal sealed class ItemGrid : CreepMap
{
  private readonly List<List<CorrectionCurve>> _rows;

  public ItemGrid()
  {
    this._rows = new List<List<CorrectionCurve>>();
  }

  public CorrectionCurve GetItem(int row, int column)
  {
    List<CorrectionCurve> items = this.GetRow(row);
    // Reading also creates missing rows, but a column past the row's length throws from the List
    // indexer.
    return items[column];
  }

  public void SetItem(int row, int column, CorrectionCurve item)
  {
    List<CorrectionCurve> items = this.GetRow(row);
    while (items.Count <= column)
      items.Add((CorrectionCurve) null);
    items[column] = item;
  }

  private List<CorrectionCurve> GetRow(int row)
  {
    while (this._rows.Count <= row)
      this._rows.Add(new List<CorrectionCurve>());
    return this._rows[row];
  }
}
