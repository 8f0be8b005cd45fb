/*
 * Builds a table's text output from a grid of cells, and supplies the unit conversions and
 * character escaping that this output uses. CellGrid creates all of its GridCell objects up front
 * in a fixed rectangular jagged array. Callers then set widths, row heights, breaks, borders and
 * merges, and ToString2 walks the grid row by row, appending string-table fragments with
 * measurements turned from points into twips by RtfFormatter. Merging gives every covered cell a
 * MergeSpan pointing at the top-left origin and widens the origin to the span's first-row width.
 * At output time each merged origin's borders are reconciled from the covered edges. Each emitted
 * cell writes its own content through GridCell.ToString, which renders the cell's child nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The row and column counts are fixed at construction, and every per-row array below is indexed by
/// the same row number as cells.
/// </summary>
public class CellGrid : LayoutNode {
    private CellAlignment fill;
    private CellMargins margins;
    private int rowCount;
    private int columnCount;
    /// <summary>
    /// Indexed [row][column]; entries are never replaced, since merging only sets their Span, so
    /// GetCell is the way to reach the cell that owns a merged region.
    /// </summary>
    private GridCell[][] cells;
    private float defaultColumnWidth;
    /// <summary>
    /// Origins of every merge larger than 1x1, in merge order; ToString2 reconciles their borders
    /// on each call.
    /// </summary>
    private List<GridCell> mergedCells;
    private bool isFrameless;
    /// <summary>
    /// Zero means no height is written; only values above zero produce output for the row.
    /// </summary>
    private float[] rowHeights;
    private bool[] rowBreaks;
    /// <summary>
    /// Rows with an index below this value get an extra marker: 0 marks none, and 2 marks rows 0
    /// and 1.
    /// </summary>
    private int highlightedRow;
    /// <summary>
    /// Subtracted from the top margin before it is written, so only the space beyond it is emitted;
    /// the bottom margin is not adjusted by it.
    /// </summary>
    private readonly float baseOffset;
    private CellStyle range;
    /// <summary>
    /// Per-row cell padding, written for each row in Left, Top, Right, Bottom order.
    /// </summary>
    private CellMargins[] rowMargins;
    /// <summary>
    /// Builds every cell up front with the default width, so the margins, per-row arrays and cells
    /// exist for every row before any setter can run; zero rows or columns throw.
    /// </summary>
    public CellGrid(int rowCount, int columnCount, float totalWidth, float baseOffset) {
        this.baseOffset = baseOffset;
        fill = CellAlignment.None;
        margins = new CellMargins();
        this.rowCount = rowCount;
        this.columnCount = columnCount;
        mergedCells = new List<GridCell>();
        isFrameless = false;
        highlightedRow = 0;
        rowMargins = new CellMargins[this.rowCount];
        if (this.rowCount < 1 || this.columnCount < 1) {
            throw new Exception(StringTable.GetString(35552));
        }
        // Every column starts equal: a total width of 300 points over 4 columns gives 75 each; the
        // check above rejects zero columns before this division.
        defaultColumnWidth = totalWidth / columnCount;
        cells = new GridCell[this.rowCount][];
        rowHeights = new float[this.rowCount];
        rowBreaks = new bool[this.rowCount];
        for (int row = 0; row < this.rowCount; row++) {
            cells[row] = new GridCell[this.columnCount];
            rowHeights[row] = 0f;
            rowBreaks[row] = false;
            rowMargins[row] = new CellMargins();
            for (int column = 0; column < this.columnCount; column++) {
                // Each cell records its own row, column and grid; ApplyMergedBorderSide later
                // locates a span's cells through the origin's RowIndex and ColumnIndex.
                cells[row][column] = new GridCell(defaultColumnWidth, row, column, this);
            }
        }
    }
    public override CellAlignment Fill {
        get {
            return fill;
        }
        set {
            fill = value;
        }
    }
    /// <summary>
    /// Only the object is exposed, and its entries change through its indexer; in ToString2 a
    /// negative Left or Bottom writes nothing, while a negative Top writes a fixed text in place of
    /// a number.
    /// </summary>
    public override CellMargins Margins {
        get {
            return margins;
        }
    }
    /// <summary>
    /// Created on first read only; ToString2 tests the field, so styles are merged into cells only
    /// after some caller has read this property.
    /// </summary>
    public override CellStyle Range {
        get {
            if (range == null) {
                range = new CellStyle(-1, -1, 1);
            }
            return range;
        }
    }
    public override bool IsFrameless {
        get {
            return isFrameless;
        }
        set {
            isFrameless = value;
        }
    }
    public int RowCount {
        get {
            return rowCount;
        }
    }
    public int ColumnCount {
        get {
            return columnCount;
        }
    }
    public int HighlightedRow {
        get {
            return highlightedRow;
        }
        set {
            highlightedRow = value;
        }
    }
    public CellMargins[] RowMargins {
        get {
            return rowMargins;
        }
    }
    /// <summary>
    /// Assigning a prefix or a suffix always throws, so a grid placed among a GridCell's children
    /// fails when GridCell.ToString assigns its Prefix.
    /// </summary>
    internal override string Prefix {
        set {
            throw new Exception(StringTable.GetString(35430));
        }
    }
    internal override string Suffix {
        set {
            throw new Exception(StringTable.GetString(36301));
        }
    }
    /// <summary>
    /// Resolves a merged position to the origin of its span, so reads and edits made through here
    /// reach the shared cell; indices are not checked, and an out-of-range index throws from the
    /// array access.
    /// </summary>
    public GridCell GetCell(int row, int column) {
        if (cells[row][column].IsMerged) {
            return cells[row][column].Span.Origin;
        }
        return cells[row][column];
    }
    /// <summary>
    /// Refuses any column touched by a merge, because a merged origin keeps the summed width from
    /// MergeCells and would not follow a later change; all checks finish before any width is
    /// written.
    /// </summary>
    public void SetColumnWidth(int column, float width) {
        if (column < 0 || column >= columnCount) {
            throw new Exception(StringTable.GetString(36234));
        }
        for (int row = 0; row < rowCount; row++) {
            if (cells[row][column].IsMerged) {
                throw new Exception(StringTable.GetString(36256));
            }
        }
        for (int row = 0; row < rowCount; row++) {
            cells[row][column].Width = width;
        }
    }
    /// <summary>
    /// Only vertical merges block a height: a cell whose origin spans more than one row throws,
    /// while a row crossed only by horizontal merges accepts the value.
    /// </summary>
    public void SetRowHeight(int row, float height) {
        if (row < 0 || row >= rowCount) {
            throw new Exception(StringTable.GetString(37155));
        }
        for (int column = 0; column < columnCount; column++) {
            if (cells[row][column].IsMerged && cells[row][column].Span.Origin.Span.RowSpan > 1) {
                throw new Exception(StringTable.GetString(37096));
            }
        }
        rowHeights[row] = height;
    }
    public void SetRowBreak(int row, bool value) {
        if (row < 0 || row >= rowCount) {
            throw new Exception(StringTable.GetString(37054));
        }
        rowBreaks[row] = value;
    }
    /// <summary>
    /// Turns the rowSpan x columnSpan block at (row, column) into one cell and returns its top-left
    /// origin. The bounds checks keep the block's last row and column inside the grid: in a 4-row
    /// grid, row 2 with rowSpan 2 passes (2+2-1=3), while rowSpan 3 throws.
    /// </summary>
    public GridCell MergeCells(int row, int column, int rowSpan, int columnSpan) {
        if (row < 0 || row >= rowCount) {
            throw new Exception(StringTable.GetString(36961));
        }
        if (column < 0 || column >= columnCount) {
            throw new Exception(StringTable.GetString(36894));
        }
        if (rowSpan < 1 || row + rowSpan - 1 >= rowCount) {
            throw new Exception(StringTable.GetString(37835));
        }
        if (columnSpan < 1 || column + columnSpan - 1 >= columnCount) {
            throw new Exception(StringTable.GetString(37860));
        }
        // A 1x1 request changes nothing and returns what GetCell gives, which is the enclosing
        // origin when that position is already merged.
        if (columnSpan == 1 && rowSpan == 1) {
            return GetCell(row, column);
        }
        float totalWidth;
        // Overlap is checked over the whole block before anything changes, so a rejected merge
        // leaves every cell as it was.
        for (int rowOffset = 0; rowOffset < rowSpan; rowOffset++) {
            for (int columnOffset = 0; columnOffset < columnSpan; columnOffset++) {
                if (cells[row + rowOffset][column + columnOffset].IsMerged) {
                    throw new Exception(StringTable.GetString(37882));
                }
            }
        }
        totalWidth = 0f;
        // Every covered cell, the origin included, gets a MergeSpan naming the origin and its own
        // offsets, and only non-origin cells are attached to it. Width is summed from the first
        // row only: three 40-point columns give the origin 120.
        for (int rowOffset = 0; rowOffset < rowSpan; rowOffset++) {
            for (int columnOffset = 0; columnOffset < columnSpan; columnOffset++) {
                if (rowOffset == 0) {
                    totalWidth += cells[row][column + columnOffset].Width;
                }
                cells[row + rowOffset][column + columnOffset].Span = new MergeSpan(cells[row][column], rowSpan, columnSpan, rowOffset, columnOffset);
                if (rowOffset != 0 || columnOffset != 0) {
                    cells[row + rowOffset][column + columnOffset].AttachTo(cells[row + rowOffset][column + columnOffset].Span.Origin);
                }
            }
        }
        // The origin's width now stands for the whole span: ToString2 advances the right-edge
        // position by it once and skips the covered columns.
        cells[row][column].Width = totalWidth;
        mergedCells.Add(cells[row][column]);
        return cells[row][column];
    }
    /// <summary>
    /// Runs at the start of every ToString2, so each merged origin's borders are recomputed from
    /// the covered cells every time output is produced.
    /// </summary>
    private void ApplyMergedBorders() {
        for (int index = 0; index < mergedCells.Count; index++) {
            GridCell cell = mergedCells[index];
            ApplyMergedCellBorders(cell);
        }
    }
    private void ApplyMergedCellBorders(GridCell cell) {
        if (!cell.IsMerged) {
            throw new Exception(StringTable.GetString(37650));
        }
        ApplyMergedBorderSide(cell, BorderSide.Top);
        ApplyMergedBorderSide(cell, BorderSide.Right);
        ApplyMergedBorderSide(cell, BorderSide.Bottom);
        ApplyMergedBorderSide(cell, BorderSide.Left);
    }
    /// <summary>
    /// Picks the border line most common among the cells along one side of a merged region and
    /// copies its style, width and color to target, read from the origin's Edges for that side. Top
    /// and Bottom walk the span's columns in its first or last row, and Right and Left walk its
    /// rows in its last or first column. For a three-column span whose top edges hold lines A, A
    /// and B, A counts 2 and wins.
    /// </summary>
    private void ApplyMergedBorderSide(GridCell cell, BorderSide side) {
        if (!cell.IsMerged) {
            throw new Exception(StringTable.GetString(37583));
        }
        // Lines are grouped by the dictionary's key equality for BorderLine, so only lines it
        // treats as equal are counted together.
        Dictionary<BorderLine, int> counts = new Dictionary<BorderLine, int>();
        int count;
        if (side == BorderSide.Top || side == BorderSide.Bottom) {
            count = cell.Span.ColumnSpan;
        } else {
            count = cell.Span.RowSpan;
        }
        for (int index = 0; index < count; index++) {
            int rowOffset, columnOffset;
            if (side == BorderSide.Top || side == BorderSide.Bottom) {
                if (side == BorderSide.Top) {
                    rowOffset = 0;
                } else {
                    rowOffset = cell.Span.RowSpan - 1;
                }
                columnOffset = index;
            } else {
                if (side == BorderSide.Right) {
                    columnOffset = cell.Span.ColumnSpan - 1;
                } else {
                    columnOffset = 0;
                }
                rowOffset = index;
            }
            BorderLine line = cells[cell.RowIndex + rowOffset][cell.ColumnIndex + columnOffset].Edges[side];
            if (counts.ContainsKey(line)) {
                counts[line] = counts[line] + 1;
            } else {
                counts[line] = 1;
            }
        }
        // Replacing the leader needs a strictly greater count, so on a tie the entry enumerated
        // first stays.
        int best = -1;
        BorderLine target = cell.Edges[side];
        foreach (KeyValuePair<BorderLine, int> entry in counts.ToList()) {
            if (entry.Value > best) {
                best = entry.Value;
                target.Style = entry.Key.Style;
                target.Width = entry.Key.Width;
                target.Color = entry.Key.Color;
            }
        }
    }
    /// <summary>
    /// Uses new ColorBrush(0) as the color.
    /// </summary>
    public void SetHorizontalBorder(BorderStyle2 style, float width) {
        SetHorizontalBorderWithColor(style, width, new ColorBrush(0));
    }
    /// <summary>
    /// Sets only the grid's inner edges: row 0 gets just its bottom edge, the last row just its top
    /// and middle rows both, and columns likewise get right, left or both. The outer frame is left
    /// alone. With a single row only the row-0 branch runs, and a single column gets only its right
    /// edge.
    /// </summary>
    public void SetHorizontalBorderWithColor(BorderStyle2 style, float width, ColorBrush color) {
        for (int row = 0; row < rowCount; row++) {
            for (int column = 0; column < columnCount; column++) {
                if (row == 0) {
                    cells[row][column].Edges[BorderSide.Bottom].Style = style;
                    cells[row][column].Edges[BorderSide.Bottom].Width = width;
                    cells[row][column].Edges[BorderSide.Bottom].Color = color;
                } else if (row == rowCount - 1) {
                    cells[row][column].Edges[BorderSide.Top].Style = style;
                    cells[row][column].Edges[BorderSide.Top].Width = width;
                    cells[row][column].Edges[BorderSide.Top].Color = color;
                } else {
                    cells[row][column].Edges[BorderSide.Top].Style = style;
                    cells[row][column].Edges[BorderSide.Top].Width = width;
                    cells[row][column].Edges[BorderSide.Top].Color = color;
                    cells[row][column].Edges[BorderSide.Bottom].Style = style;
                    cells[row][column].Edges[BorderSide.Bottom].Color = color;
                    cells[row][column].Edges[BorderSide.Bottom].Width = width;
                }
                if (column == 0) {
                    cells[row][column].Edges[BorderSide.Right].Style = style;
                    cells[row][column].Edges[BorderSide.Right].Width = width;
                    cells[row][column].Edges[BorderSide.Right].Color = color;
                } else if (column == columnCount - 1) {
                    cells[row][column].Edges[BorderSide.Left].Style = style;
                    cells[row][column].Edges[BorderSide.Left].Width = width;
                    cells[row][column].Edges[BorderSide.Left].Color = color;
                } else {
                    cells[row][column].Edges[BorderSide.Right].Style = style;
                    cells[row][column].Edges[BorderSide.Right].Width = width;
                    cells[row][column].Edges[BorderSide.Right].Color = color;
                    cells[row][column].Edges[BorderSide.Left].Style = style;
                    cells[row][column].Edges[BorderSide.Left].Width = width;
                    cells[row][column].Edges[BorderSide.Left].Color = color;
                }
            }
        }
    }
    public void SetVerticalBorder(BorderStyle2 style, float width) {
        SetVerticalBorderWithColor(style, width, new ColorBrush(0));
    }
    /// <summary>
    /// Sets only the outer frame: the top of row 0, the bottom of the last row, and the left and
    /// right edges of the first and last columns; corner cells get two of these edges, and a 1x1
    /// grid gets all four.
    /// </summary>
    public void SetVerticalBorderWithColor(BorderStyle2 style, float width, ColorBrush color) {
        for (int column = 0; column < columnCount; column++) {
            cells[0][column].Edges[BorderSide.Top].Style = style;
            cells[0][column].Edges[BorderSide.Top].Width = width;
            cells[0][column].Edges[BorderSide.Top].Color = color;
            cells[rowCount - 1][column].Edges[BorderSide.Bottom].Style = style;
            cells[rowCount - 1][column].Edges[BorderSide.Bottom].Width = width;
            cells[rowCount - 1][column].Edges[BorderSide.Bottom].Color = color;
        }
        for (int row = 0; row < rowCount; row++) {
            cells[row][0].Edges[BorderSide.Left].Style = style;
            cells[row][0].Edges[BorderSide.Left].Width = width;
            cells[row][0].Edges[BorderSide.Left].Color = color;
            cells[row][columnCount - 1].Edges[BorderSide.Right].Style = style;
            cells[row][columnCount - 1].Edges[BorderSide.Right].Width = width;
            cells[row][columnCount - 1].Edges[BorderSide.Right].Color = color;
        }
    }
    /// <summary>
    /// Writes optional frame settings, then for each row a row header, one definition per emitted
    /// cell, the cells' contents and a row terminator, then an optional bottom margin. It changes
    /// state before writing: merged borders are reconciled and, when Range exists, its style is
    /// merged into each styled unmerged cell and each styled merge origin.
    /// </summary>
    public override string ToString2() {
        StringBuilder builder = new StringBuilder();
        ApplyMergedBorders();
        float topOffset;
        int position;
        if (range != null) {
            for (int row = 0; row < rowCount; row++) {
                for (int column = 0; column < columnCount; column++) {
                    if (!cells[row][column].IsMerged || ReferenceEquals(cells[row][column].Span.Origin, cells[row][column])) {
                        if (cells[row][column].Style != null) {
                            cells[row][column].Style.MergeWith(range);
                        }
                    }
                }
            }
        }
        // A top margin of 10 points with baseOffset 4 gives 6 points, written as 120 twips.
        topOffset = margins[BorderSide.Top] - baseOffset;
        // The block appears when the grid is frameless or the adjusted top margin is positive;
        // inside it, a top margin below zero writes a fixed text in place of a number.
        if (isFrameless || topOffset > 0f) {
            builder.Append(StringTable.GetString(37512));
            if (isFrameless) {
                builder.Append(StringTable.GetString(37534));
            }
            if (margins[BorderSide.Top] >= 0f) {
                builder.Append(StringTable.GetString(37542) + RtfFormatter.PointsToTwips(topOffset));
            } else {
                builder.Append(StringTable.GetString(37551));
            }
            builder.AppendLine(StringTable.GetString(37559));
        }
        for (int row = 0; row < rowCount; row++) {
            position = 0;
            // Row padding comes from RowMargins, converted to twips and placed into the format
            // string in Left, Top, Right, Bottom order.
            builder.Append(StringTable.GetString(38327) + string.Format(StringTable.GetString(38328), RtfFormatter.PointsToTwips(RowMargins[row][BorderSide.Left]), RtfFormatter.PointsToTwips(RowMargins[row][BorderSide.Top]), RtfFormatter.PointsToTwips(RowMargins[row][BorderSide.Right]), RtfFormatter.PointsToTwips(RowMargins[row][BorderSide.Bottom])));
            // The grid-wide Fill applies to every row alike; None and Distributed add nothing
            // here.
            CellAlignment rowFill = fill;
            switch (rowFill) {
            case CellAlignment.Left:
                builder.Append(StringTable.GetString(43438));
                break;
            case CellAlignment.Center:
                builder.Append(StringTable.GetString(43302));
                break;
            case CellAlignment.Right:
                builder.Append(StringTable.GetString(43320));
                break;
            case CellAlignment.Justify:
                builder.Append(StringTable.GetString(43194));
                break;
            }
            builder.AppendLine();
            // A non-negative left margin is written and also becomes the starting position for the
            // cells' right edges; a negative one leaves the position at 0.
            if (margins[BorderSide.Left] >= 0f) {
                builder.AppendLine(StringTable.GetString(43012) + RtfFormatter.PointsToTwips(margins[BorderSide.Left]));
                position = RtfFormatter.PointsToTwips(margins[BorderSide.Left]);
            }
            if (rowHeights[row] > 0f) {
                builder.Append(StringTable.GetString(44030) + RtfFormatter.PointsToTwips(rowHeights[row]));
            }
            if (rowBreaks[row]) {
                builder.Append(StringTable.GetString(43910));
            }
            if (row < highlightedRow) {
                builder.Append(StringTable.GetString(43918));
            }
            builder.AppendLine();
            for (int column = 0; column < columnCount; column++) {
                // Only unmerged cells and cells in the first column of a merge (IsSpanTop) get a
                // definition, because the origin's width already covers the other columns. Cells
                // in a vertical merge's later rows still get one, and through GetCell they take
                // the origin's width and borders.
                if (!cells[row][column].IsMerged || cells[row][column].IsSpanTop) {
                    // Right edges are cumulative: with a 100-twip left margin and 50-point
                    // columns, the first cell ends at 1100 and the second at 2100. A negative
                    // Offset on the next cell pulls only this written edge left, so -2 points
                    // gives 1060 while position stays 1100; a result of exactly 0 is raised to 1.
                    float nextOffset = column < columnCount - 1 ? GetCell(row, column + 1).Offset : 0f;
                    position += RtfFormatter.PointsToTwips(GetCell(row, column).Width);
                    int cellRight = position;
                    if (nextOffset < 0f) {
                        cellRight += RtfFormatter.PointsToTwips(nextOffset);
                        cellRight = cellRight == 0 ? 1 : cellRight;
                    }
                    // Walks the BorderSide values from Top up to Left by increment; an edge whose
                    // style is None writes nothing, and a style outside the four handled ones
                    // throws.
                    for (BorderSide side = BorderSide.Top; side <= BorderSide.Left; side++) {
                        BorderLine line = GetCell(row, column).Edges[side];
                        if (line.Style != BorderStyle2.None) {
                            builder.Append(StringTable.GetString(43927));
                            switch (side) {
                            case BorderSide.Top:
                                builder.Append(StringTable.GetString(43936));
                                break;
                            case BorderSide.Right:
                                builder.Append(StringTable.GetString(43950));
                                break;
                            case BorderSide.Bottom:
                                builder.Append(StringTable.GetString(43948));
                                break;
                            case BorderSide.Left:
                                builder.Append(StringTable.GetString(43946));
                                break;
                            }
                            builder.Append(StringTable.GetString(43944) + RtfFormatter.PointsToTwips(line.Width));
                            builder.Append(StringTable.GetString(43851));
                            switch (line.Style) {
                            case BorderStyle2.Single:
                                builder.Append(StringTable.GetString(43866));
                                break;
                            case BorderStyle2.Double:
                                builder.Append(StringTable.GetString(43881));
                                break;
                            case BorderStyle2.Dotted:
                                builder.Append(StringTable.GetString(43787));
                                break;
                            case BorderStyle2.Dashed:
                                builder.Append(StringTable.GetString(43727));
                                break;
                            default:
                                throw new Exception(StringTable.GetString(43724));
                            }
                            builder.Append(StringTable.GetString(43593) + line.Color.Value);
                        }
                    }
                    // A vertical merge writes a marker on every row it covers: the row where
                    // IsSpanLeft holds (RowOffset 0) gets the first marker, and later rows get the
                    // continuation marker.
                    if (cells[row][column].IsMerged && cells[row][column].Span.RowSpan > 1) {
                        if (cells[row][column].IsSpanLeft) {
                            builder.Append(StringTable.GetString(44491));
                        } else {
                            builder.Append(StringTable.GetString(44300));
                        }
                    }
                    // Alignment is read from the cell at this position, not from the origin.
                    switch (cells[row][column].Alignment) {
                    case CellAlignment2.Top:
                        builder.Append(StringTable.GetString(44314));
                        break;
                    case CellAlignment2.Center:
                        builder.Append(StringTable.GetString(44339));
                        break;
                    case CellAlignment2.Bottom:
                        builder.Append(StringTable.GetString(44239));
                        break;
                    }
                    builder.AppendLine(StringTable.GetString(44266) + cellRight.ToString());
                }
            }
            // Contents are written in a second pass, after all of the row's definitions, through
            // each emitted cell's own ToString, so cells in a vertical merge's later rows write
            // their own content, not the origin's.
            for (int column = 0; column < columnCount; column++) {
                if (!cells[row][column].IsMerged || cells[row][column].IsSpanTop) {
                    builder.Append(cells[row][column].ToString());
                }
            }
            builder.AppendLine(StringTable.GetString(44189));
        }
        // The bottom margin is written as it stands, without the baseOffset subtraction that the
        // top margin gets.
        if (margins[BorderSide.Bottom] >= 0f) {
            builder.Append(StringTable.GetString(37542) + RtfFormatter.PointsToTwips(margins[BorderSide.Bottom]) + StringTable.GetString(44216));
        }
        return builder.ToString();
    }
}
/// <summary>
/// One position in a CellGrid; its Span, when set, ties it to a merged region, and its Children are
/// rendered by ToString.
/// </summary>
public class GridCell : ElementBase {
    private float width;
    private CellAlignment cellFill;
    private CellAlignment2 alignment;
    private CellEdges edges;
    /// <summary>
    /// Null means unmerged; MergeCells sets it on every covered cell, the origin included.
    /// </summary>
    private MergeSpan span;
    private int rowIndex;
    private int columnIndex;
    private CellGrid grid;
    private ColorBrush annotation;
    /// <summary>
    /// CellGrid reads this only through the cell's left neighbour: a negative value shortens that
    /// neighbour's written right edge.
    /// </summary>
    private float offset;
    internal GridCell(float width, int rowIndex, int columnIndex, CellGrid grid) : base(true, false) {
        this.width = width;
        cellFill = CellAlignment.None;
        alignment = CellAlignment2.Top;
        edges = new CellEdges();
        span = null;
        this.rowIndex = rowIndex;
        this.columnIndex = columnIndex;
        Annotation = null;
        Grid = grid;
    }
    /// <summary>
    /// True for merged cells in the first column of their span (ColumnOffset 0), whatever their
    /// row; false when unmerged.
    /// </summary>
    internal bool IsSpanTop {
        get {
            if (span == null) {
                return false;
            }
            return span.ColumnOffset == 0;
        }
    }
    /// <summary>
    /// True for merged cells in the first row of their span (RowOffset 0), whatever their column;
    /// false when unmerged.
    /// </summary>
    internal bool IsSpanLeft {
        get {
            if (span == null) {
                return false;
            }
            return span.RowOffset == 0;
        }
    }
    /// <summary>
    /// Also true for the origin itself, since MergeCells gives the origin a Span too.
    /// </summary>
    public bool IsMerged {
        get {
            if (span == null) {
                return false;
            }
            return true;
        }
    }
    internal MergeSpan Span {
        get {
            return span;
        }
        set {
            span = value;
        }
    }
    /// <summary>
    /// For a merge origin this holds the summed first-row width set by MergeCells.
    /// </summary>
    public float Width {
        get {
            return width;
        }
        set {
            width = value;
        }
    }
    public CellEdges Edges {
        get {
            return edges;
        }
    }
    public CellGrid Grid {
        get {
            return grid;
        }
        private set {
            grid = value;
        }
    }
    public ColorBrush Annotation {
        get {
            return annotation;
        }
        set {
            annotation = value;
        }
    }
    public CellAlignment CellFill {
        get {
            return cellFill;
        }
        set {
            cellFill = value;
        }
    }
    public CellAlignment2 Alignment {
        get {
            return alignment;
        }
        set {
            alignment = value;
        }
    }
    public int RowIndex {
        get {
            return rowIndex;
        }
    }
    public int ColumnIndex {
        get {
            return columnIndex;
        }
    }
    public float Offset {
        get {
            return offset;
        }
        set {
            offset = value;
        }
    }
    /// <summary>
    /// Writes a fill text chosen from CellFill, then either an empty-cell text with an optional
    /// Annotation value or each child rendered through ToString2 behind a prefix, and finally a
    /// closing text.
    /// </summary>
    public override string ToString() {
        StringBuilder builder = new StringBuilder();
        string fillText = "";
        switch (cellFill) {
        case CellAlignment.Left:
            fillText = StringTable.GetString(36211);
            break;
        case CellAlignment.Center:
            fillText = StringTable.GetString(36223);
            break;
        case CellAlignment.Right:
            fillText = StringTable.GetString(36219);
            break;
        case CellAlignment.Justify:
            fillText = StringTable.GetString(36103);
            break;
        case CellAlignment.Distributed:
            fillText = StringTable.GetString(36099);
            break;
        }
        // With no children the fill text goes unused, and only the opening text and the optional
        // annotation are written.
        if (Children.Count <= 0) {
            builder.AppendLine(StringTable.GetString(36111));
            if (Annotation != null) {
                builder.Append(string.Format(StringTable.GetString(36115), Annotation.Value));
            }
        } else {
            for (int index = 0; index < Children.Count; index++) {
                LayoutNode child = Children[index];
                // Merges ParentRange into each child's Range before rendering, when both exist.
                if (ParentRange != null && child.Range != null) {
                    child.Range.MergeWith(ParentRange);
                }
                // Negative child margins are clamped to 0 on every side, which writes into the
                // child's Margins object and not just into this output.
                if (child.Margins[BorderSide.Top] < 0f) {
                    child.Margins[BorderSide.Top] = 0f;
                }
                if (child.Margins[BorderSide.Right] < 0f) {
                    child.Margins[BorderSide.Right] = 0f;
                }
                if (child.Margins[BorderSide.Bottom] < 0f) {
                    child.Margins[BorderSide.Bottom] = 0f;
                }
                if (child.Margins[BorderSide.Left] < 0f) {
                    child.Margins[BorderSide.Left] = 0f;
                }
                // Only the first child receives the annotation, and later children get a different
                // leading text plus the fill; a CellGrid child throws here, since its Prefix
                // setter always throws.
                if (index == 0) {
                    child.Prefix = StringTable.GetString(36111) + fillText + (Annotation != null ? string.Format(StringTable.GetString(36115), Annotation.Value) : string.Empty);
                } else {
                    child.Prefix = StringTable.GetString(36129) + fillText;
                }
                child.Suffix = "";
                builder.AppendLine(child.ToString2());
            }
        }
        builder.AppendLine(StringTable.GetString(36151));
        return builder.ToString();
    }
}
/// <summary>
/// Static, stateless helpers for converting points and millimetres to twips, reading paper extents
/// and escaping text.
/// </summary>
public static class RtfFormatter {
    public static float ScaleByTwipsFactor(float value) {
        return value * 2.836f;
    }
    /// <summary>
    /// Converts millimetres to inches and then to twips at 1440 per inch, rounded by
    /// Convert.ToInt32: 10 mm gives 566.93, rounded to 567.
    /// </summary>
    public static int MillimetersToTwips(float value) {
        return Convert.ToInt32(value * 0.0393700787 * 1440d);
    }
    /// <summary>
    /// Twentieths of a point, rounded to the nearest value with ties to even: 10.5 points gives
    /// 210. NaN maps to 0 instead of reaching Convert.ToInt32, while infinities or values beyond
    /// the Int32 range throw OverflowException.
    /// </summary>
    public static int PointsToTwips(float value) {
        if (float.IsNaN(value)) {
            return 0;
        }
        return Convert.ToInt32(value * 20f);
    }
    /// <summary>
    /// 12 points gives 24; this rounds like PointsToTwips but has no NaN guard.
    /// </summary>
    public static int PointsToHalfPoints(float value) {
        return Convert.ToInt32(value * 2f);
    }
    /// <summary>
    /// Returns the two extents in twips in whatever order they are listed, and callers sort them by
    /// size; any paper kind other than the three listed throws.
    /// </summary>
    private static int[] GetPaperSizeTwips(PaperKind kind) {
        switch (kind) {
        case PaperKind.A4:
            return new int[]{11906, 16838};
        case PaperKind.Letter:
            return new int[]{15840, 12240};
        case PaperKind.A3:
            return new int[]{16838, 23811};
        default:
            throw new Exception(StringTable.GetString(36069));
        }
    }
    /// <summary>
    /// Portrait returns the smaller extent and any other orientation the larger: A4 gives 11906 in
    /// portrait and 16838 otherwise, and Letter, listed larger first, still gives 12240 in
    /// portrait.
    /// </summary>
    public static int GetPaperExtentTwips(PaperKind kind, PageSizeKind orientation) {
        int[] size = GetPaperSizeTwips(kind);
        if (orientation == PageSizeKind.Portrait) {
            return size[0] < size[1] ? size[0] : size[1];
        }
        return size[0] < size[1] ? size[1] : size[0];
    }
    /// <summary>
    /// The counterpart of GetPaperExtentTwips: portrait returns the larger extent and other
    /// orientations the smaller.
    /// </summary>
    public static int GetPaperAltExtentTwips(PaperKind kind, PageSizeKind orientation) {
        int[] size = GetPaperSizeTwips(kind);
        if (orientation == PageSizeKind.Portrait) {
            return size[0] < size[1] ? size[1] : size[0];
        }
        return size[0] < size[1] ? size[0] : size[1];
    }
    /// <summary>
    /// Divides twips by 20: A4 in portrait gives 595.3 points.
    /// </summary>
    public static float GetPaperExtentPoints(PaperKind kind, PageSizeKind orientation) {
        return GetPaperExtentTwips(kind, orientation) / 20f;
    }
    public static float GetPaperAltExtentPoints(PaperKind kind, PageSizeKind orientation) {
        return GetPaperAltExtentTwips(kind, orientation) / 20f;
    }
    /// <summary>
    /// Escapes the text one character at a time: a newline becomes a line-break text followed by a
    /// real line end, a carriage return is dropped so CR LF yields a single break, and a tab
    /// becomes a tab text.
    /// </summary>
    public static string EncodeRtfString(string text) {
        StringBuilder builder = new StringBuilder();
        for (int index = 0; index < text.Length; index++) {
            int code = text[index];
            if (text[index] == '\n') {
                builder.AppendLine(StringTable.GetString(36814));
                continue;
            }
            if (text[index] == '\r') {
                continue;
            }
            if (text[index] == '\t') {
                builder.Append(StringTable.GetString(39465));
                continue;
            }
            // Within 0-255, the codes 92, 123 and 125, the control codes below 32 and the 128-255
            // range all get the same escaped form with the code formatted in; only the remaining
            // printable codes 32-127 pass through unchanged.
            if (code <= 255) {
                if (code == 92 || code == 123 || code == 125) {
                    builder.Append(StringTable.GetString(37627) + string.Format(StringTable.GetString(37469), code));
                } else if (0 <= code && code < 32) {
                    builder.Append(StringTable.GetString(37627) + string.Format(StringTable.GetString(37469), code));
                } else if (32 <= code && code < 128) {
                    builder.Append(text[index]);
                } else {
                    builder.Append(StringTable.GetString(37627) + string.Format(StringTable.GetString(37469), code));
                }
            } else if (code < 32768) {
                // Codes above 255 are written as signed 16-bit numbers: 20013 stays 20013, while a
                // code of at least 32768, such as 65533, becomes 65533 - 65536 = -3.
                builder.Append(StringTable.GetString(37478) + code.ToString() + StringTable.GetString(37497));
            } else {
                builder.Append(StringTable.GetString(37478) + (code - 65536).ToString() + StringTable.GetString(37497));
            }
        }
        return builder.ToString();
    }
    /// <summary>
    /// Encodes the text with code page 950 and writes each byte separately, so a two-byte character
    /// becomes two formatted byte entries; bytes 32-127 other than 92, 123 and 125 are written as
    /// their ASCII character, and GetEncoding throws if the code page is unavailable.
    /// </summary>
    public static string EncodeRtfBig5String(string text) {
        string result = "";
        Encoding big5 = Encoding.GetEncoding(950);
        Encoding ascii = Encoding.ASCII;
        byte[] bytes = big5.GetBytes(text);
        for (int index = 0; index < bytes.Length; index++) {
            byte value = bytes[index];
            if (value >= 32 && value < 128 && value != 92 && value != 123 && value != 125) {
                result += ascii.GetChars(new byte[]{value})[0];
            } else {
                result += string.Format(StringTable.GetString(38351), value);
            }
        }
        return result;
    }
}
