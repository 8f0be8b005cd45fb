using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class <c>SlotStore</c> manages all the entitlement info.
/// </summary>
public class SlotStore
{
    private readonly List<List<SlotItem>> rows = new List<List<SlotItem>> ();

    protected object syncLock = new object();

    /// <summary>
    /// Returns all the entitlement info.
    /// </summary>
    public List<List<SlotItem>> Rows { get => rows; }

    /// <summary>
    /// Returns the entitlement info which not null.
    /// </summary>
    public IEnumerable<SlotItem> AllItems { get => this.Rows.SelectMany(row=>row).Where(item=>item != null); }

    /// <summary>
    /// Sets entitlement detail.
    /// </summary>
    /// <param name="item">given entitlement detail</param>
    public void Add(SlotItem item)
    {
        int index = item.Column-1;

        lock (this.syncLock)
        {
            ListExtensions.SetPadded(ListExtensions.GetOrCreate(this.Rows, item.Row, () => new List<SlotItem>()), index, item);
        }
    }

    /// <summary>
    /// Gets detail of entitlement from its index and clears its place
    /// </summary>
    /// <param name="row">given index of seat</param>
    /// <param name="column">given index of entitlement</param>
    /// <returns>detail of entitlement</returns>
    public SlotItem TakeAt(int row, int column)
    {
        int index = column-1;
        lock (this.syncLock)
        {
            var item = this.Rows[row][index];
            this.Rows[row][index] = null;

            return item;
        }
    }
}
