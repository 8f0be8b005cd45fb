using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Base of the blocks of an RTF document (paragraphs, tables, sections). RichText and Section name their
/// members Enabled/Align/Span/Render, CellGrid names the same members IsFrameless/Fill/Range/ToString2:
/// each name of a pair reads the other, and each block overrides one of them.
/// </summary>
public abstract class LayoutNode
{
    /// <summary>Start the block on a new page.</summary>
    public virtual bool Enabled { get => IsFrameless; set => IsFrameless = value; }
    public virtual bool IsFrameless { get => Enabled; set => Enabled = value; }

    public virtual CellAlignment Align { get => Fill; set => Fill = value; }
    public virtual CellAlignment Fill { get => Align; set => Align = value; }

    public abstract CellMargins Margins { get; }

    /// <summary>Character format of the whole block.</summary>
    public virtual CellStyle Span => Range;
    public virtual CellStyle Range => Span;

    internal abstract string Prefix { set; }
    internal abstract string Suffix { set; }

    public virtual string Render() => ToString2();
    public virtual string ToString2() => Render();

    /// <summary>The paragraph alignment control word.</summary>
    protected string AlignmentControlWord()
    {
        switch (Align)
        {
            case CellAlignment.Left: return @"\ql";
            case CellAlignment.Right: return @"\qr";
            case CellAlignment.Center: return @"\qc";
            case CellAlignment.Justify: return @"\qj";
            case CellAlignment.Distributed: return @"\qd";
            default: return "";
        }
    }
}

/// <summary>
/// A list of blocks: the document, a table cell, a section footer.
/// </summary>
public class ElementBase
{
    private readonly bool allowParagraph;
    private readonly bool allowBookmarks;
    private readonly bool allowDecorations;
    private readonly bool allowTable;
    private List<LayoutNode> children = new List<LayoutNode>();
    private CellStyle parentRange;

    public ElementBase(bool allowParagraph, bool allowTable)
        : this(allowParagraph, false, false, false, allowTable)
    {
    }

    public ElementBase(bool allowParagraph, bool allowBookmarks, bool allowDecorations, bool allowImage, bool allowTable)
    {
        this.allowParagraph = allowParagraph;
        this.allowBookmarks = allowBookmarks;
        this.allowDecorations = allowDecorations;
        this.allowTable = allowTable;
    }

    public List<LayoutNode> Children => children;

    /// <summary>Character format the blocks take where they set none of their own (the table calls it Style).</summary>
    public CellStyle ParentRange { get => parentRange ??= new CellStyle(-1, -1, 0); set => parentRange = value; }
    public CellStyle Style { get => ParentRange; set => ParentRange = value; }

    /// <summary>A cell merged into another shows that one's blocks.</summary>
    internal void AttachTo(ElementBase owner)
    {
        children = owner.children;
    }

    public RichText AddParagraph()
    {
        if (!allowParagraph)
            throw new Exception("Paragraphs are not allowed here.");
        var paragraph = new RichText(allowBookmarks, allowDecorations);
        children.Add(paragraph);
        return paragraph;
    }

    public CellGrid AddTable(int rowCount, int columnCount, float totalWidth, float fontSize)
    {
        if (!allowTable)
            throw new Exception("Tables are not allowed here.");
        var table = new CellGrid(rowCount, columnCount, totalWidth, fontSize);
        children.Add(table);
        return table;
    }

    public virtual string Render()
    {
        var text = new StringBuilder();
        foreach (var child in children)
        {
            child.Range?.MergeWith(ParentRange);
            text.AppendLine(child.Render());
        }
        return text.ToString();
    }
}

public enum CellAlignment { None, Left, Right, Center, Justify, Distributed }

public enum CellAlignment2 { Top, Center, Bottom }

/// <summary>The sides in the order the table writer walks them (Top to Left).</summary>
public enum BorderSide { Top, Right, Bottom, Left }

public enum BorderStyle2 { None, Single, Dotted, Dashed, Double }

public enum LayoutKind { Normal, End }

public enum PageSizeKind { Portrait, Landscape, Standard = Portrait }

public enum PaperKind { A4, Letter, A3 }

public enum LanguageId { EnglishUnitedStates = 1033 }

/// <summary>Margins in points, by side.</summary>
public class CellMargins
{
    private readonly float[] values = new float[4];

    public float this[BorderSide side]
    {
        get => values[(int)side];
        set => values[(int)side] = value;
    }

    public override bool Equals(object obj)
    {
        return obj is CellMargins other && other.values[0] == values[0] && other.values[1] == values[1]
            && other.values[2] == values[2] && other.values[3] == values[3];
    }

    public override int GetHashCode() => HashCode.Combine(values[0], values[1], values[2], values[3]);
}

/// <summary>One border line; equal lines are counted together when merged cells pick their border.</summary>
public class BorderLine
{
    public BorderStyle2 Style { get; set; }
    public float Width { get; set; } = 0.5f;
    public ColorBrush Color { get; set; } = new ColorBrush(0);

    public override bool Equals(object obj)
    {
        return obj is BorderLine other && other.Style == Style && other.Width == Width && other.Color.Value == Color.Value;
    }

    public override int GetHashCode() => HashCode.Combine(Style, Width, Color.Value);
}

public class CellEdges
{
    private readonly BorderLine[] lines = { new BorderLine(), new BorderLine(), new BorderLine(), new BorderLine() };

    public BorderLine this[BorderSide side] => lines[(int)side];

    public void SetStyle(BorderStyle2 style)
    {
        foreach (var line in lines)
        {
            line.Style = style;
        }
    }
}

/// <summary>A colour of the document's colour table; 0 is the automatic colour.</summary>
public class ColorBrush
{
    public ColorBrush(int value)
    {
        Value = value;
    }

    public int Value { get; }
}

/// <summary>A font of the document's font table.</summary>
public class TextFormat
{
    public TextFormat(int index)
    {
        Index = index;
    }

    public int Index { get; }
}

/// <summary>Where a cell lies in the cells merged with it.</summary>
public class MergeSpan
{
    public MergeSpan(GridCell origin, int rowSpan, int columnSpan, int rowOffset, int columnOffset)
    {
        Origin = origin;
        RowSpan = rowSpan;
        ColumnSpan = columnSpan;
        RowOffset = rowOffset;
        ColumnOffset = columnOffset;
    }

    public GridCell Origin { get; }
    public int RowSpan { get; }
    public int ColumnSpan { get; }
    public int RowOffset { get; }
    public int ColumnOffset { get; }
}

/// <summary>
/// Character format of a range of text: ekk and ekl are its first and last character (-1: the whole text).
/// </summary>
public class CellStyle
{
    internal int ekk;
    internal int ekl;

    public CellStyle(int begin, int end, int textLength)
    {
        if (begin > end && end != -1 || begin >= textLength && textLength > 0)
            throw new Exception("The range is outside the text.");
        ekk = begin;
        ekl = end;
    }

    public TextFormat Font { get; set; }
    public float FontSize { get; set; } = -1;
    public ColorBrush Brush { get; set; }
    public CellEdges Borders { get; } = new CellEdges();

    public void MergeWith(CellStyle parent)
    {
        if (parent == null)
            return;
        Font ??= parent.Font;
        Brush ??= parent.Brush;
        if (FontSize < 0)
            FontSize = parent.FontSize;
    }

    /// <summary>Opens the group of the range with its control words.</summary>
    internal string OpenGroup()
    {
        var text = new StringBuilder("{");
        if (Font != null)
            text.Append(@"\f").Append(Font.Index);
        if (FontSize > 0)
            text.Append(@"\fs").Append(RtfFormatter.PointsToHalfPoints(FontSize));
        if (Brush != null)
            text.Append(@"\cf").Append(Brush.Value);
        var border = Borders[BorderSide.Top];
        if (border.Style != BorderStyle2.None)
        {
            text.Append(@"\chbrdr").Append(border.Style switch
            {
                BorderStyle2.Double => @"\brdrdb",
                BorderStyle2.Dotted => @"\brdrdot",
                BorderStyle2.Dashed => @"\brdrdash",
                _ => @"\brdrs",
            });
        }
        return text.Append(' ').ToString();
    }

    /// <summary>Closes the group of the range.</summary>
    internal string CloseGroup() => "}";
}

/// <summary>A bookmark at a character of a paragraph.</summary>
public class Bookmark
{
    private static int count;
    internal int ekz;
    private readonly string name;

    public Bookmark(int position, int textLength)
    {
        if (position < 0 || position >= textLength)
            throw new Exception("The bookmark is outside the text.");
        ekz = position;
        name = "bm" + System.Threading.Interlocked.Increment(ref count).ToString(CultureInfo.InvariantCulture);
    }

    public string Render() => @"{\*\bkmkstart " + name + @"}{\*\bkmkend " + name + "}";
}

/// <summary>A field inserted after a character of a paragraph: page number, page count, date or time.</summary>
public class Decoration
{
    public enum DecorationKind { Page, NumPages, Date, Time }

    internal int eky;
    private readonly DecorationKind kind;

    public Decoration(int position, DecorationKind kind)
    {
        eky = position;
        this.kind = kind;
    }

    public string Render()
    {
        string instruction = kind switch
        {
            DecorationKind.NumPages => "NUMPAGES",
            DecorationKind.Date => "DATE",
            DecorationKind.Time => "TIME",
            _ => "PAGE",
        };
        return @"{\field{\*\fldinst " + instruction + @"}{\fldrslt }}";
    }
}

/// <summary>
/// An RTF document: font and colour tables, page size and margins, and its blocks.
/// </summary>
public class DocumentBuilder : ElementBase
{
    internal CellMargins ekt = new CellMargins();
    private readonly PaperKind paper;
    private readonly PageSizeKind orientation;
    private readonly LanguageId language;
    private readonly List<string> fonts = new List<string>();
    private readonly List<System.Drawing.Color> colors = new List<System.Drawing.Color>();

    public DocumentBuilder(PaperKind paper, PageSizeKind orientation, LanguageId language)
        : base(true, false, false, false, true)
    {
        this.paper = paper;
        this.orientation = orientation;
        this.language = language;
        foreach (BorderSide side in Enum.GetValues(typeof(BorderSide)))
        {
            ekt[side] = 72f;
        }
        ParentRange = new CellStyle(-1, -1, 0);
    }

    public CellStyle DefaultStyle => ParentRange;

    public TextFormat CreateFont(string name)
    {
        int index = fonts.IndexOf(name);
        if (index < 0)
        {
            fonts.Add(name);
            index = fonts.Count - 1;
        }
        return new TextFormat(index);
    }

    public ColorBrush CreateBrush(System.Drawing.Color color)
    {
        int index = colors.IndexOf(color);
        if (index < 0)
        {
            colors.Add(color);
            index = colors.Count - 1;
        }
        return new ColorBrush(index + 1);
    }

    public CellGrid AddTable(int rowCount, int columnCount, float fontSize)
    {
        float width = RtfFormatter.GetPaperExtentPoints(paper, orientation) - ekt[BorderSide.Left] - ekt[BorderSide.Right];
        return AddTable(rowCount, columnCount, width, fontSize);
    }

    public override string Render()
    {
        if (fonts.Count == 0)
            CreateFont("Arial");
        var text = new StringBuilder();
        text.Append(@"{\rtf1\ansi\deff0\deflang").Append((int)language).AppendLine();
        text.Append(@"{\fonttbl");
        for (int i = 0; i < fonts.Count; i++)
        {
            text.Append(@"{\f").Append(i).Append(@"\fnil ").Append(fonts[i]).Append(";}");
        }
        text.AppendLine("}");
        text.Append(@"{\colortbl ;");
        foreach (var color in colors)
        {
            text.Append(@"\red").Append(color.R).Append(@"\green").Append(color.G).Append(@"\blue").Append(color.B).Append(';');
        }
        text.AppendLine("}");
        text.Append(@"\paperw").Append(RtfFormatter.GetPaperExtentTwips(paper, orientation))
            .Append(@"\paperh").Append(RtfFormatter.GetPaperAltExtentTwips(paper, orientation));
        if (orientation == PageSizeKind.Landscape)
            text.Append(@"\landscape");
        text.Append(@"\margl").Append(RtfFormatter.PointsToTwips(ekt[BorderSide.Left]))
            .Append(@"\margr").Append(RtfFormatter.PointsToTwips(ekt[BorderSide.Right]))
            .Append(@"\margt").Append(RtfFormatter.PointsToTwips(ekt[BorderSide.Top]))
            .Append(@"\margb").Append(RtfFormatter.PointsToTwips(ekt[BorderSide.Bottom])).AppendLine();
        text.Append(base.Render());
        text.Append('}');
        return text.ToString();
    }
}
