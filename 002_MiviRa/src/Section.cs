/*
 * Describes one section of a document produced by a DocumentBuilder and renders its settings as
 * text. The constructor fixes the layout kind and builder and sets defaults; callers then adjust
 * alignment, page size and margins before calling Render, which reads them back. Only the Normal
 * layout writes these settings; any other layout yields a single fixed line. Span, Prefix and
 * Suffix are not supported and throw.
 */
using System;
using System.Text;

public class Section : LayoutNode
{
    private CellAlignment align;
    private SectionFooter footer;
    /// <summary>
    /// Created once in the constructor and never replaced, so Margins always returns this same
    /// instance.
    /// </summary>
    private readonly CellMargins margins;
    private bool enabled;
    private LayoutKind layout;
    private PageSizeKind pageSize;
    private int tabWidth;
    private int marginTop;
    private int marginLeft;
    private DocumentBuilder builder;

    internal Section(LayoutKind _layout, DocumentBuilder _builder)
    {
        this.Builder = _builder;
        this.align = CellAlignment.Left;
        this.PageSize = PageSizeKind.Portrait;
        this.Layout = _layout;
        // TabWidth has a private setter, so this constructor value is the one Render writes.
        this.TabWidth = 720;
        this.footer = null;
        this.margins = new CellMargins();
    }

    public override bool Enabled
    {
        get { return this.enabled; }
        set { this.enabled = value; }
    }

    public override CellAlignment Align
    {
        get { return this.align; }
        set { this.align = value; }
    }

    public LayoutKind Layout
    {
        get { return this.layout; }
        private set { this.layout = value; }
    }

    public PageSizeKind PageSize
    {
        get { return this.pageSize; }
        set { this.pageSize = value; }
    }

    public SectionFooter Footer
    {
        get
        {
            // Built on first read and reused afterwards, so every caller gets the same footer
            // bound to this section.
            if (this.footer == null)
            {
                this.footer = new SectionFooter(this);
            }

            return this.footer;
        }
    }

    private int TabWidth
    {
        get { return this.tabWidth; }
        set { this.tabWidth = value; }
    }

    public int MarginTop
    {
        get { return this.marginTop; }
        set { this.marginTop = value; }
    }

    public int MarginLeft
    {
        get { return this.marginLeft; }
        set { this.marginLeft = value; }
    }

    private DocumentBuilder Builder
    {
        get { return this.builder; }
        set { this.builder = value; }
    }

    public override string Render()
    {
        StringBuilder text = new StringBuilder();

        if (this.Layout == LayoutKind.Normal)
        {
            // The first line combines the tab width with the alignment control word, then appends
            // a line break.
            text.AppendLine(string.Format(StringTable.egc(35736), this.TabWidth, this.AlignmentControlWord()));

            if (this.PageSize == PageSizeKind.Landscape)
                text.Append(StringTable.egc(35710));

            text.Append(string.Format(StringTable.egc(35596), this.MarginTop, this.MarginLeft));

            // Margins are compared with the builder's ekt and written only when they differ from
            // it.
            if (!this.Builder.ekt.Equals(this.Margins))
                text.Append(string.Format(StringTable.egc(35617), this.Margins[BorderSide.Left], this.Margins[BorderSide.Right], this.Margins[BorderSide.Top], this.Margins[BorderSide.Bottom]));

            // Reading Footer here creates the footer if none exists yet, so its rendered text is
            // appended on this path.
            if (this.Footer != null)
                text.AppendLine(this.Footer.Render());
        }
        else
        {
            // Any layout other than Normal ignores alignment, page size, margins and footer.
            text.AppendLine(string.Format(StringTable.egc(35486)));
        }

        return text.ToString();
    }

    public override CellMargins Margins
    {
        get { return this.margins; }
    }

    public override CellStyle Span
    {
        get { throw new Exception(StringTable.egc(35519)); }
    }

    internal override string Prefix
    {
        set { throw new Exception(StringTable.egc(35343)); }
    }

    internal override string Suffix
    {
        set { throw new Exception(StringTable.egc(37334)); }
    }
}
