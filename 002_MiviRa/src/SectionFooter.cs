/*
 * Produces a section footer's text by wrapping the base element's rendered output between two
 * opening and two closing string-table lines.
 */
using System;
using System.Text;

public class SectionFooter : ElementBase
{
    internal SectionFooter(Section owner)
        : base(true, true, true, true, true)
    {
        // Owner is only checked for null, never stored.
        if (owner == null)
            throw new Exception(StringTable.egc(35820));
    }

    public override string Render()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine(StringTable.egc(35676));
        text.AppendLine(StringTable.egc(35586));
        text.Append(base.Render());
        text.AppendLine(StringTable.egc(35622));
        text.AppendLine(StringTable.egc(35551));
        return text.ToString();
    }
}
