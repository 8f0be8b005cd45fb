/*
 * Holds a run of text together with styled spans, bookmarks and decorations that point at
 * character positions, and renders it as one formatted block. Callers fill the text, add spans
 * and, if the constructor allowed them, bookmarks and decorations; Render then calls BuildPieces
 * and JoinPieces. BuildPieces first resolves overlapping spans so that a later span wins over the
 * parts of earlier ones it covers. It then splits the text into a linked list of plain text pieces
 * and marker pieces holding group openers, closers, bookmarks and decorations. JoinPieces encodes
 * only the text pieces, and Render wraps the result with prefix, paragraph settings and suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class RichText : LayoutNode
{
    private System.Text.StringBuilder text;
    private float size;
    private CellMargins margins;
    private CellAlignment align;
    private List<CellStyle> spans;

    /// <summary>
    /// Set only by the constructor; AddBookmark and AddDecoration throw when their flag is false.
    /// </summary>
    protected bool allowBookmarks;
    protected bool allowDecorations;
    private List<Bookmark> bookmarks;
    private List<Decoration> decorations;
    private string prefix;
    private string suffix;

    private bool enabled;
    private float indent;

    private CellStyle span;

    public RichText()
        : this(false, false)
    {
    }

    public RichText(bool _allowBookmarks, bool _allowDecorations)
    {
        this.text = new System.Text.StringBuilder();
        // -1 marks an unset size; Render writes the size only when it is zero or more.
        this.size = -1;
        this.margins = new CellMargins();
        this.align = CellAlignment.Left;
        this.spans = new List<CellStyle>();

        this.allowBookmarks = _allowBookmarks;
        this.allowDecorations = _allowDecorations;
        this.bookmarks = new List<Bookmark>();
        this.decorations = new List<Decoration>();
        this.prefix = StringTable.egc(35807);
        this.suffix = StringTable.egc(35810);
        this.enabled = false;
        this.indent = 0;

        // Left null so that Render adds the whole-text group only after Span has been read.
        this.span = null;
    }

    /// <summary>
    /// Returns the live builder, so appending through it changes what BuildPieces and Render see;
    /// after SetText replaces it, a builder obtained earlier no longer belongs to this element.
    /// </summary>
    public System.Text.StringBuilder Text
    {
        get { return this.text; }
    }

    public float Size
    {
        get { return this.size; }
        set { this.size = value; }
    }

    public float Indent
    {
        get { return this.indent; }
        set { this.indent = value; }
    }

    public void SetText(string value)
    {
        this.text = new System.Text.StringBuilder(value);
    }

    public override CellStyle Span
    {
        get
        {
            if (this.span == null)
            {
                // The -1, -1 bounds are the same whole-text form that AddWholeSpan uses, but this
                // span is kept apart from the spans list; Render places its open and close group
                // around the whole joined text.
                this.span = new CellStyle(-1, -1, this.text.Length);
            }

            return this.span;
        }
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

    public override CellMargins Margins
    {
        get { return this.margins; }
    }

    internal override string Prefix
    {
        set { this.prefix = value; }
    }

    internal override string Suffix
    {
        set { this.suffix = value; }
    }

    /// <summary>
    /// AddSpan with StartChar and EndChar
    /// </summary>
    /// <param name="startChar"></param>
    /// <param name="endChar"></param>
    /// <returns></returns>
    public CellStyle AddSpan(int startChar, int endChar)
    {
        // The current text length is passed along with the bounds; BuildPieces later reads the
        // bounds as inclusive start and end, skips reversed ones and clips ends past the text.
        CellStyle _span = new CellStyle(startChar, endChar, this.text.Length);
        this.spans.Add(_span);
        return _span;
    }

    /// <summary>
    /// AddWholeSpan
    /// </summary>
    /// <returns></returns>
    public CellStyle AddWholeSpan()
    {
        // -1 for both bounds is the form BuildPieces turns into the range 0 to the last character.
        return this.AddSpan(-1, -1);
    }

    /// <summary>
    /// AddBookmark
    /// </summary>
    /// <param name="charPosition"></param>
    /// <returns></returns>
    public Bookmark AddBookmark(int charPosition)
    {
        if (!this.allowBookmarks)
            throw new Exception(StringTable.egc(35382));

        // The bookmark is only stored here; BuildPieces places it, and ignores it when its ekz is
        // not below the text length at that time.
        Bookmark _bookmark = new Bookmark(charPosition, this.text.Length);
        this.bookmarks.Add(_bookmark);
        return _bookmark;
    }

    /// <summary>
    /// AddDecoration
    /// </summary>
    /// <param name="charPosition"></param>
    /// <param name="kind"></param>
    public void AddDecoration(int charPosition, Decoration.DecorationKind kind)
    {
        if (!this.allowDecorations)
            throw new Exception(StringTable.egc(36342));

        Decoration _decoration = new Decoration(charPosition, kind);

        // At most one decoration is kept per eky value: a new one with the same eky replaces the
        // old in its slot, keeping list order, otherwise it is appended.
        int pos = 0;
        for (; pos < this.decorations.Count; pos++)
        {
            int nPos1 = decorations[pos].eky;
            int nPos2 = _decoration.eky;

            if (nPos1 == nPos2)
            {
                this.decorations[pos] = _decoration;
                return;
            }
        }
        this.decorations.Add(_decoration);
    }

    /// <summary>
    /// BuildPieces
    /// </summary>
    /// <returns></returns>
    protected LinkedList<Piece> BuildPieces()
    {
        int currentPos = 0;
        Piece _piece;
        LinkedList<Piece> list = new LinkedList<Piece>();
        LinkedListNode<Piece> tmpListNode;
        List<Segment> segmentList = new List<Segment>();

        // Phase one turns each span, in the order added, into an inclusive Segment and carves
        // earlier segments so no two overlap; the newest span takes every character it covers.
        for (int i = 0; i < this.spans.Count; ++i)
        {
            CellStyle style = this.spans[i];
            Segment _segment = null;

            // Whole-text spans become 0 to Length-1.
            if (style.ekk == -1 && style.ekl == -1)
            {
                _segment = new Segment();
                _segment.Start = 0;
                _segment.End = this.text.Length - 1;
                _segment.Span = style;
            }
            else
            {
                // Reversed bounds are dropped without error.
                if (style.ekk > style.ekl)
                    continue;
                _segment = new Segment();
                _segment.Start = style.ekk;
                _segment.End = style.ekl;
                _segment.Span = style;
            }
            // Ends past the text are clipped to the last character, and a segment that then starts
            // after its end is dropped. For text of length 4, a span 2..9 becomes 2..3 and a span
            // 6..9 is dropped.
            if (_segment.End >= this.text.Length)
            {
                _segment.End = this.text.Length - 1;
                if (_segment.Start > _segment.End)
                    continue;
            }
            List<Segment> coveredSegmentList = new List<Segment>();
            List<Segment> tailSegmentList = new List<Segment>();
            List<Segment> headSegmentList = new List<Segment>();
            for (int j = 0; j < segmentList.Count; ++j)
            {
                Segment _segment2 = segmentList[j];
                // Four cases against each earlier segment: one fully covered is removed after the
                // loop, one overlapped at its head is moved to start after the new segment, one
                // overlapped at its tail is cut to end before it, and one that contains it is
                // split in two.
                if (_segment.Start <= _segment2.Start && _segment.End >= _segment2.End)
                    coveredSegmentList.Add(_segment2);
                else if (_segment.Start <= _segment2.Start && _segment.End >= _segment2.Start && _segment.End
                    < _segment2.End) _segment2.Start = _segment.End + 1;
                else if (_segment.Start > _segment2.Start && _segment.Start <= _segment2.End && _segment.End >= _segment2.End)
                    _segment2.End = _segment.Start - 1;
                else if (_segment.Start > _segment2.Start && _segment.End < _segment2.End)
                {
                    // Example: an earlier 0..9 with a new 3..5 keeps the head as 0..2 and creates
                    // the tail 6..9.
                    Segment _segment3 = new Segment();
                    _segment3.Start = _segment.End + 1;
                    _segment3.End = _segment2.End;
                    _segment3.Span = _segment2.Span;
                    _segment2.End = _segment.Start - 1;
                    tailSegmentList.Add(_segment3);
                    headSegmentList.Add(_segment2);
                }
            }
            // Removal and insertion wait until after the scan so segmentList is not changed while
            // it is being indexed.
            segmentList.Add(_segment);
            for (int k = 0; k < coveredSegmentList.Count; ++k)
                segmentList.Remove(coveredSegmentList[k]);
            for (int m = 0; m < tailSegmentList.Count; ++m)
            {
                // The tail goes just before its head, so for the example the list reads tail 6..9,
                // head 0..2, then the new 3..5; this order decides which markers are inserted
                // first.
                int headIndex = segmentList.IndexOf(headSegmentList[m]);
                if (headIndex >= 0)
                    segmentList.Insert(headIndex, tailSegmentList[m]);
            }
        }

        // Phase two starts from one text piece holding the whole text, then inserts each segment's
        // open and close markers by summing text lengths, skipping markers since they add no
        // characters.
        _piece = new Piece();
        _piece.Text = this.text.ToString();
        _piece.IsMarker = false;
        list.AddLast(_piece);

        for (int n = 0; n < segmentList.Count; ++n)
        {
            Segment _segment = segmentList[n];
            currentPos = 0;
            // A segment starting at 0 opens before everything already in the list.
            if (_segment.Start == 0)
            {
                Piece _tmpPiece;
                _tmpPiece = new Piece();
                _tmpPiece.IsMarker = true;
                _tmpPiece.Text = _segment.Span.OpenGroup();
                list.AddFirst(_tmpPiece);
            }
            else
            {
                tmpListNode = list.First;
                while (tmpListNode != null)
                {
                    Piece tmpPiece = tmpListNode.Value;
                    if (!tmpPiece.IsMarker)
                    {
                        currentPos += tmpPiece.Text.Length;
                        // When a text piece ends exactly at Start, the walk steps past the markers
                        // that follow so the opener lands after them, for example after the closer
                        // of a segment ending at Start-1.
                        if (currentPos == _segment.Start)
                        {
                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = _segment.Span.OpenGroup();
                            for (; tmpListNode.Next != null && tmpListNode.Next.Value.IsMarker; tmpListNode = tmpListNode.Next)
                            {
                            }
                            list.AddAfter(tmpListNode, tmp3);
                            break;
                        }
                        // Otherwise the piece that holds Start is split. For text abcdef and a
                        // segment 2..3, currentPos is 6, so the first part is Substring(0,
                        // 6-(6-2)) = ab, then the opener, then cdef.
                        if (currentPos > _segment.Start)
                        {
                            LinkedListNode<Piece> wlListNode;
                            Piece tmp2;

                            tmp2 = new Piece();
                            tmp2.IsMarker = false;
                            tmp2.Text = tmpPiece.Text.Substring(0, tmpPiece.Text.Length - (currentPos - _segment.Start));
                            wlListNode = list.AddAfter(tmpListNode, tmp2);

                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = _segment.Span.OpenGroup();
                            wlListNode = list.AddAfter(wlListNode, tmp3);

                            Piece tmp1;
                            tmp1 = new Piece();
                            tmp1.IsMarker = false;
                            tmp1.Text = tmpPiece.Text.Substring(tmpPiece.Text.Length - (currentPos - _segment.Start));
                            wlListNode = list.AddAfter(wlListNode, tmp1);

                            // Piece is a value type, so reading Value gives a copy; a split
                            // therefore builds new nodes and removes the old one rather than
                            // editing it.
                            list.Remove(tmpListNode);
                            break;
                        }
                    }
                    tmpListNode = tmpListNode.Next;
                }
            }
            currentPos = 0;

            tmpListNode = list.First;
            while( tmpListNode != null )
            {
                Piece tmpPiece = tmpListNode.Value;
                if (!tmpPiece.IsMarker)
                {
                    currentPos += tmpPiece.Text.Length;
                    // End is inclusive, so the closer goes right after the piece whose last index
                    // currentPos-1 equals End, ahead of any markers already there.
                    if (currentPos - 1 == _segment.End)
                    {
                        Piece tmp3;
                        tmp3 = new Piece();
                        tmp3.IsMarker = true;
                        tmp3.Text = _segment.Span.CloseGroup();
                        list.AddAfter(tmpListNode, tmp3);
                        break;
                    }
                    // Continuing the example, the walk reaches cdef with currentPos 6; 5 > 3, so
                    // it keeps Substring(0, 4-(6-3)+1) = cd, adds the closer and leaves ef, giving
                    // ab, opener, cd, closer, ef.
                    if (currentPos - 1 > _segment.End)
                    {
                        LinkedListNode<Piece> wlListNode;
                        Piece tmp2;
                        tmp2 = new Piece();
                        tmp2.IsMarker = false;
                        tmp2.Text = tmpPiece.Text.Substring(0, tmpPiece.Text.Length - (currentPos - _segment.End) + 1);
                        wlListNode = list.AddAfter(tmpListNode, tmp2);

                        Piece tmp3;
                        tmp3 = new Piece();
                        tmp3.IsMarker = true;
                        tmp3.Text = _segment.Span.CloseGroup();
                        wlListNode = list.AddAfter(wlListNode, tmp3);

                        Piece tmp1;
                        tmp1 = new Piece();
                        tmp1.IsMarker = false;
                        tmp1.Text = tmpPiece.Text.Substring(tmpPiece.Text.Length - (currentPos - _segment.End) + 1);
                        wlListNode = list.AddAfter(wlListNode, tmp1);

                        list.Remove(tmpListNode);
                        break;
                    }
                }
                tmpListNode = tmpListNode.Next;
            }
        }

        // Bookmarks go after the character at their ekz position, using the same walk and split as
        // a closer; positions at or past the text length are skipped. With abcdef and position 2
        // the result is abc, marker, def.
        for (int ii = 0; ii < this.bookmarks.Count; ++ii)
        {
            int bookmarkPos = this.bookmarks[ii].ekz;
            if (bookmarkPos < this.text.Length)
            {
                currentPos = 0;

                tmpListNode = list.First;
                while( tmpListNode != null )
                {
                    Piece tmpPiece = tmpListNode.Value;
                    if (!tmpPiece.IsMarker)
                    {
                        currentPos += tmpPiece.Text.Length;
                        if (currentPos - 1 == bookmarkPos)
                        {
                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = this.bookmarks[ii].Render();
                            list.AddAfter(tmpListNode, tmp3);
                            break;
                        }
                        if (currentPos - 1 > bookmarkPos)
                        {
                            LinkedListNode<Piece> wlListNode;

                            Piece tmp2;
                            tmp2 = new Piece();
                            tmp2.IsMarker = false;
                            tmp2.Text = tmpPiece.Text.Substring(0, tmpPiece.Text.Length - (currentPos - bookmarkPos) + 1);
                            wlListNode = list.AddAfter(tmpListNode, tmp2);

                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = this.bookmarks[ii].Render();
                            wlListNode = list.AddAfter(wlListNode, tmp3);

                            Piece tmp1;
                            tmp1 = new Piece();
                            tmp1.IsMarker = false;
                            tmp1.Text = tmpPiece.Text.Substring(tmpPiece.Text.Length - (currentPos - bookmarkPos) + 1);
                            wlListNode = list.AddAfter(wlListNode, tmp1);

                            list.Remove(tmpListNode);
                            break;
                        }
                    }
                    tmpListNode = tmpListNode.Next;
                }
            }
        }
        // Decorations are placed the same way, after the character at their eky position; because
        // they come after all bookmarks and are inserted directly after the text piece, at a
        // shared position the decoration marker precedes the bookmark marker.
        for (int i = 0; i < this.decorations.Count; ++i)
        {
            int decorationPos = this.decorations[i].eky;
            if (decorationPos < this.text.Length)
            {
                currentPos = 0;

                tmpListNode = list.First;
                while (tmpListNode != null)
                {
                    Piece tmpPiece = tmpListNode.Value;
                    if (!tmpPiece.IsMarker)
                    {
                        currentPos += tmpPiece.Text.Length;
                        if (currentPos - 1 == decorationPos)
                        {
                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = this.decorations[i].Render();
                            list.AddAfter(tmpListNode, tmp3);
                            break;
                        }
                        if (currentPos - 1 > decorationPos)
                        {
                            LinkedListNode<Piece> wlListNode;

                            Piece tmp2;
                            tmp2 = new Piece();
                            tmp2.IsMarker = false;
                            tmp2.Text = tmpPiece.Text.Substring(0, tmpPiece.Text.Length - (currentPos - decorationPos) + 1);
                            wlListNode = list.AddAfter(tmpListNode, tmp2);

                            Piece tmp3;
                            tmp3 = new Piece();
                            tmp3.IsMarker = true;
                            tmp3.Text = this.decorations[i].Render();
                            wlListNode = list.AddAfter(wlListNode, tmp3);

                            Piece tmp1;
                            tmp1 = new Piece();
                            tmp1.IsMarker = false;
                            tmp1.Text = tmpPiece.Text.Substring(tmpPiece.Text.Length - (currentPos - decorationPos) + 1);
                            wlListNode = list.AddAfter(wlListNode, tmp1);

                            list.Remove(tmpListNode);
                            break;
                        }
                    }
                    tmpListNode = tmpListNode.Next;
                }
            }
        }
        return list;
    }

    protected string JoinPieces(LinkedList<Piece> list)
    {
        LinkedListNode<Piece> switchNode;
        StringBuilder _joinedText = new StringBuilder();

        switchNode = list.First;
        while (switchNode != null)
        {
            // Marker text is appended unchanged while text pieces go through
            // RtfFormatter.EncodeRtfString, so only the document's own characters are encoded.
            if (switchNode.Value.IsMarker) _joinedText.Append(switchNode.Value.Text);
            else _joinedText.Append(RtfFormatter.EncodeRtfString(switchNode.Value.Text));
            switchNode = switchNode.Next;
        }
        return _joinedText.ToString();
    }

    public override string Render()
    {
        // Pieces are built fresh on every call, so Render reflects the text, spans, bookmarks and
        // decorations as they are now.
        LinkedList<Piece> list = this.BuildPieces();
        StringBuilder builder = new StringBuilder(this.prefix);

        if (this.enabled) builder.Append(StringTable.egc(36121));

        // Size is written whenever it is zero or more, while margins below are written only when
        // above zero; each value passes through RtfFormatter.PointsToTwips first.
        if (this.size >= 0f) builder.Append(string.Concat(StringTable.egc(36140), RtfFormatter.PointsToTwips(this.size).ToString(), StringTable.egc(36145)));
        if (this.margins[BorderSide.Top] > 0f) builder.Append(string.Concat(StringTable.egc(36152), RtfFormatter.PointsToTwips(this.margins[BorderSide.Top]).ToString()));
        if (this.margins[BorderSide.Bottom] > 0f) builder.Append(string.Concat(StringTable.egc(36036), RtfFormatter.PointsToTwips(this.margins[BorderSide.Bottom]).ToString()));
        if (this.margins[BorderSide.Left] > 0f) builder.Append(string.Concat(StringTable.egc(36082), RtfFormatter.PointsToTwips(this.margins[BorderSide.Left]).ToString()));
        if (this.margins[BorderSide.Right] > 0f) builder.Append(string.Concat(StringTable.egc(36094), RtfFormatter.PointsToTwips(this.margins[BorderSide.Right]).ToString()));
        // Indent is always written, even when it is 0.
        builder.Append(string.Concat(StringTable.egc(36090), RtfFormatter.PointsToTwips(this.indent).ToString()));

        builder.Append(this.AlignmentControlWord());
        builder.AppendLine();

        // The field, not the Span property, is tested, so this outer group appears only if Span
        // was read before Render.
        if (this.span != null) builder.AppendLine(this.span.OpenGroup());
        builder.AppendLine(this.JoinPieces(list));
        if (this.span != null) builder.Append(this.span.CloseGroup());

        builder.AppendLine(this.suffix);
        return builder.ToString();
    }

    /// <summary>
    /// Inclusive character bounds in the text; -1 means not yet set.
    /// </summary>
    private class Segment
    {
        public int Start;
        public int End;
        public CellStyle Span;

        public Segment()
        {
            this.Start = -1;
            this.End = -1;
            this.Span = null;
        }
    }

    /// <summary>
    /// A marker holds ready-made control text; a non-marker holds document characters, and only
    /// non-markers count toward positions.
    /// </summary>
    protected struct Piece
    {
        public string Text;
        public bool IsMarker;
    }
}
