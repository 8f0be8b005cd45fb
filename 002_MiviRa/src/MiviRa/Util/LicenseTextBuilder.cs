/*
 * Turns a license bundle into two outputs built side by side: a document built with
 * DocumentBuilder, and a plain text copy collected in a StringBuilder. Each paragraph or table
 * line is written to the document, and its text is appended to the StringBuilder in the same step,
 * so both outputs keep the same order. BuildLicenseMessage passes each rule to the user, printer
 * and eOutput writers. Each writer returns at once unless the rule's resource type matches. It
 * then swaps replacement tags in the rendered markup for embedded HTML parts and buttons, and
 * strips the same tags from the text. BuildLicenseSummary instead writes one header and one sorted
 * feature table per rule.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using PellaRix;
using MiviRa;
using MiviRa.Properties;

public static class LicenseTextBuilder
{
    /// <summary>
    /// Link id of the buy button.
    /// </summary>
    public const string BuyNowToken = "BUY-NOW";

    /// <summary>
    /// Link id of the renew button.
    /// </summary>
    public const string RenewNowToken = "RENEW-NOW";

    /// <summary>
    /// Link id of the printer license button.
    /// </summary>
    public const string BuyPrinterLicenseToken = "BUY-PRINTER-LICENSE";

    /// <summary>
    /// Link id of the users license button.
    /// </summary>
    public const string BuyUsersLicenseToken = "BUY-USERS-LICENSE";

    /// <summary>
    /// Link id of the eOutput details button.
    /// </summary>
    public const string EOutputDetailsToken = "EOUTPUT-DETAILS";

    /// <summary>
    /// Width of the label column, shared by every table so that labels line up across tables.
    /// </summary>
    private const float col1_Width = 160;

    /// <summary>
    /// Width of the value column, shared by every table.
    /// </summary>
    private const float col2_Width = 400;

    /// <summary>
    /// Builds the license document and its plain text form.
    /// </summary>
    public static void BuildLicenseMessage(LicenseBundle2 orderHint, string htmlHeader,
        string htmlFooter, string footerHtmlOptionalButtonsArea,
        CultureInfo culture,
        NspProductConfigurationViewModel nspProductConfigurationViewModel,
        out string html, out string htmlButtonsArea)
    {
        // Receives the plain text of each section in document order and becomes htmlButtonsArea.
        StringBuilder htmlBuilder = new StringBuilder();

        // The document always uses A4, standard page size and US English, whatever culture is
        // passed; culture is only handed on to the writers for localized detail text.
        var htmlDocBuilder = new DocumentBuilder(PaperKind.A4, PageSizeKind.Standard, LanguageId.EnglishUnitedStates);
        TextFormat defaultFont = htmlDocBuilder.CreateFont("Tahoma");
        htmlDocBuilder.DefaultStyle.Font = defaultFont;
        htmlDocBuilder.DefaultStyle.FontSize = 12f;
        // Red brush passed to the writers to color warnings, such as the maintenance value when
        // IsFlagC is false, or the error paragraph.
        ColorBrush highlightBrush = htmlDocBuilder.CreateBrush(Color.Red);

        #region Header

        TextFormat headerFont = htmlDocBuilder.CreateFont("Tahoma");
        var headerParagraph = htmlDocBuilder.AddParagraph();
        // The header is styled through a span that covers the whole paragraph, so the size 18 font
        // and the single border apply to all of its text.
        headerParagraph.AddWholeSpan();
        headerParagraph.Span.Font = headerFont;
        headerParagraph.Span.FontSize = 18f;
        headerParagraph.Span.Borders.SetStyle(BorderStyle2.Single);
        headerParagraph.Align = CellAlignment.Center;
        headerParagraph.Text.Append(Resources.OrderHintHtmlWriter_ExportHtmlNew_HtmlHeader);
        // The header text goes into the plain text output with one line break; the info text below
        // supplies its own leading breaks.
        htmlBuilder.Append(headerParagraph.Text)
            .Append(Environment.NewLine);

        #endregion

        #region Info Text

        var infoTextParagraph = htmlDocBuilder.AddParagraph();
        infoTextParagraph.Align = CellAlignment.Left;
        // Two leading line breaks separate the info text from the header in both outputs.
        infoTextParagraph.Text.Append(Environment.NewLine);
        infoTextParagraph.Text.Append(Environment.NewLine);
        infoTextParagraph.Text.Append(htmlHeader).Append(Environment.NewLine);
        infoTextParagraph.Text.Append(Resources.OrderHintHtmlWriter_ExportHtmlNew_HtmlMid).Append(htmlFooter)
            .Append(Environment.NewLine);
        // The optional buttons area is appended as given; any replacement tags in this or the
        // other inserted strings are expanded or stripped at the end of the method.
        infoTextParagraph.Text.Append(footerHtmlOptionalButtonsArea).Append(Environment.NewLine);
        htmlBuilder.Append(infoTextParagraph.Text);

        #endregion

        // A null bundle yields a single not-available notice instead of license tables.
        if (orderHint != null)
        {
            // Counted once before the loop so the user writer knows whether to number its header;
            // with a single rule no bullet appears.
            int totalOrderHints = orderHint.Rules.Count();
            int bulletNumber = 1;
            foreach (var oh in orderHint.Rules)
            {
                // Every rule is offered to all three writers, and each returns unless the rule's
                // ResourceType matches, so at most one writes. bulletNumber rises for every rule
                // regardless of type, so with rules [Printer, User] the user header shows bullet
                // 2.
                WriteHintHelikos(oh, htmlDocBuilder, htmlBuilder, bulletNumber, totalOrderHints > 1, culture, highlightBrush);
                WriteHintPrinter(oh, htmlDocBuilder, htmlBuilder, bulletNumber, culture, highlightBrush);
                WriteHintEoutput(oh, htmlDocBuilder, htmlBuilder, bulletNumber, culture, highlightBrush);
                bulletNumber++;
            }
        }
        else
        {
            // info Hint not available
            var paragraphHintNotAvailable = htmlDocBuilder.AddParagraph();
            paragraphHintNotAvailable.Align = CellAlignment.Left;
            paragraphHintNotAvailable.Text.Append(Resources.HintNotAvailable);
            // A top margin of 5 sets the notice apart from the info text.
            paragraphHintNotAvailable.Margins[BorderSide.Top] = 5;
            htmlBuilder.Append(paragraphHintNotAvailable.Text);
        }

        // Button captions are read from the view model's feature titles, keyed by the buy-license
        // contexts.
        var buyHelikosTitle = nspProductConfigurationViewModel
            .FeatureTitle[NspProductConfigurationViewModel.FeatureBuyLiceneContextNone];
        var buyRentalTitle = nspProductConfigurationViewModel
            .FeatureTitle[NspProductConfigurationViewModel.FeatureBuyLiceneContextRental];
        var buyUserTitle = nspProductConfigurationViewModel
            .FeatureTitle[NspProductConfigurationViewModel.FeatureBuyLiceneContextUsers];
        var buyPrinterTitle = nspProductConfigurationViewModel
            .FeatureTitle[NspProductConfigurationViewModel.FeatureBuyLiceneContextPrinters];

        // The Helikos renew button is never enabled here, so its end tag is replaced by an empty
        // string. The other three buttons follow the view model's visibility flags.
        bool buyHelikosVisible = false;
        bool buyRentalVisible = nspProductConfigurationViewModel
            .IsFeatureVisible[NspProductConfigurationViewModel.FeatureBuyLiceneContextRental];
        bool buyUserVisible = nspProductConfigurationViewModel
            .IsFeatureVisible[NspProductConfigurationViewModel.FeatureBuyLiceneContextUsers];
        bool buyPrinterVisible = nspProductConfigurationViewModel
            .IsFeatureVisible[NspProductConfigurationViewModel.FeatureBuyLiceneContextPrinters];

        // The rendered markup is post-processed. The Helikos begin tag becomes the HTML part
        // loaded from application resources. Each end tag becomes a button whose class is btn_
        // plus the token, or nothing when that button is hidden. The eOutput details button is
        // always shown.
        html = htmlDocBuilder.Render()
            .Replace(Resources.HintButtonSheetBeginHelikos,
                GetButtonSheetHtmlPart(Resources.HintButtonSheetBeginHelikos))
            .Replace(Resources.HintButtonSheetEndHelikos,
                FormatFeatureNote(RenewNowToken, buyHelikosTitle, buyHelikosVisible))
            .Replace(Resources.HintButtonSheetEndRental,
                FormatFeatureNote(BuyNowToken, buyRentalTitle, buyRentalVisible))
            .Replace(Resources.HintButtonSheetEndUser,
                FormatFeatureNote(BuyUsersLicenseToken, buyUserTitle, buyUserVisible))
            .Replace(Resources.HintButtonSheetEndPrinter,
                FormatFeatureNote(BuyPrinterLicenseToken, buyPrinterTitle, buyPrinterVisible))
            .Replace(Resources.HintButtonSheetEndEOutput,
                FormatFeatureNote(EOutputDetailsToken, Resources.HintButtonEOutputDetails, true));

        // The plain text copy carries no markup, so every tag handled above is removed instead of
        // replaced.
        htmlButtonsArea = htmlBuilder.ToString()
            .Replace(Resources.HintButtonSheetBeginHelikos, "")
            .Replace(Resources.HintButtonSheetEndHelikos, "")
            .Replace(Resources.HintButtonSheetEndRental, "")
            .Replace(Resources.HintButtonSheetEndPrinter, "")
            .Replace(Resources.HintButtonSheetEndUser, "")
            .Replace(Resources.HintButtonSheetEndEOutput, "");
    }

    /// <summary>
    /// Builds a summary document listing the features of every license.
    /// </summary>
    public static void BuildLicenseSummary(LicenseBundle2 orderHint, CultureInfo culture,
        ColorBrush brush, out string html, out string text)
    {
        StringBuilder htmlBuilder = new StringBuilder();

        // Same two-output scheme as BuildLicenseMessage, but without info text or button tags.
        var htmlDocBuilder = new DocumentBuilder(PaperKind.A4, PageSizeKind.Standard, LanguageId.EnglishUnitedStates);
        TextFormat defaultFont = htmlDocBuilder.CreateFont("Tahoma");
        htmlDocBuilder.DefaultStyle.Font = defaultFont;
        htmlDocBuilder.DefaultStyle.FontSize = 12f;

        #region Header

        TextFormat headerFont = htmlDocBuilder.CreateFont("Tahoma");
        var headerParagraph = htmlDocBuilder.AddParagraph();
        headerParagraph.AddWholeSpan();
        headerParagraph.Span.Font = headerFont;
        headerParagraph.Span.FontSize = 18f;
        headerParagraph.Span.Borders.SetStyle(BorderStyle2.Single);
        headerParagraph.Align = CellAlignment.Center;
        // Unlike the message header, this header ends with its own line break in the text.
        headerParagraph.Text.Append(Resources.HintLicenseSummaryHeader).Append(Environment.NewLine);

        #endregion

        // orderHint is dereferenced without a null check, so callers must pass a bundle here,
        // unlike in BuildLicenseMessage.
        int totalOrderHints = orderHint.Rules.Count();
        int bulletNumber = 1;
        foreach (var oh in orderHint.Rules)
        {
            // The post-increment gives the first rule bullet 1, the second bullet 2, and so on.
            WriteHintSummary(oh, htmlDocBuilder, htmlBuilder, bulletNumber++, totalOrderHints > 1, culture);
        }

        html = htmlDocBuilder.Render();
        text = htmlBuilder.ToString();
    }

    /// <summary>
    /// Writes the details of a license as a formatted table.
    /// </summary>
    /// <param name="oh">The license which will be exported.</param>
    /// <param name="htmlDocBuilder">Used to export the license.</param>
    /// <param name="htmlBuilder">Collects the plain text of the export.</param>
    /// <param name="bulletNumber">Used as a prefix for the license header
    /// if multiple licenses are exported.</param>
    /// <param name="showBulletNumber">True if the bullet number should 
    /// be added to the license header.</param>
    /// <param name="culture">Used to localize text output.</param>
    /// <param name="brush">Used to highlight warnings.</param>
    private static void WriteHintHelikos(LicenseRule oh, DocumentBuilder htmlDocBuilder,
        StringBuilder htmlBuilder, int bulletNumber,
        bool showBulletNumber, CultureInfo culture, ColorBrush brush)
    {
        // Only user-type rules get this detail table; printer and eOutput rules are written by the
        // other writers.
        if (oh.ResourceType != LicenseResourceType.User)
        {
            return;
        }

        // The numbered header is only written when the bundle has more than one rule, so a single
        // license starts directly with its table.
        if (showBulletNumber)
        {
            var headerParagraph = htmlDocBuilder.AddParagraph();
            headerParagraph.Align = CellAlignment.Left;
            headerParagraph.Span.Borders.SetStyle(BorderStyle2.Double);
            headerParagraph.Text.Append(Environment.NewLine);
            headerParagraph.Text.Append(String.Format(Resources.HintLicenseHelikosBullted,
                bulletNumber)).Append(Environment.NewLine);

            htmlBuilder.Append(headerParagraph.Text);
        }

        #region Detail Table

        #region Define visibility of some licensing data details
        // These flags both size the table and later decide whether each optional row is written,
        // keeping the row count and the writes in step. A negative DetailCode9 or DetailCode10, or
        // a zero DetailCode4, leaves the matching row out.
        bool hasFGeneration = oh.Resource.DetailCode9 >= 0;

        bool hasLimitingDate = oh.Resource.DetailKeyType == JaldeVik.KeyType.KeySWKey
                               && oh.Resource.DetailStatus == JaldeVik.KeyStatus.Active
                               && oh.Resource.DetailCode10 >= 0;

        bool hasLimitingDemands = oh.Resource.DetailCode4 != 0;

        // A first extra quota level of Int16.MaxValue (32767) or more suppresses the
        // machine-license row at the end.
        bool hasPavDate = oh.ExtraQuotaLevels[0] < Int16.MaxValue;
        #endregion

        // Base of 6 rows. With no optional rows, the fixed lines fill rows 0, 1, 3 and 4, and the
        // machine-license line lands in row 5. Each optional row adds one to the count.
        int numberOfRows = 6 
                           + (hasFGeneration ? 1 : 0)
                           + (hasLimitingDate ? 1 : 0)
                           + (hasLimitingDemands ? 1 : 0);

        // Two columns: a right-aligned label and a left-aligned value, sized by the shared widths.
        var tableDetails = htmlDocBuilder.AddTable(numberOfRows, 2, htmlDocBuilder.DefaultStyle.FontSize);

        tableDetails.SetColumnWidth(0, col1_Width);
        tableDetails.SetColumnWidth(1, col2_Width);

        int currentRow = 0;
        AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderKeySN,
                oh.Resource.DetailText3);

        AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderKeyEdition,
                oh.Resource.DetailText1);

        // Skips row 2, leaving it empty in the table and absent from the text.
        currentRow++;
        AddTableLine(tableDetails,
            htmlBuilder, currentRow++,
            Resources.HintLicenseHeaderSheetprinterVersionNeeded,
            oh.Resource.GetDetailTitleForCulture(culture));

        // A trial or failed key appends the localized upgradable note after the label.
        string upgradableText = LicenseStatusChecker.IsTrialOrFailure(oh.Resource) ? " (" + Resources.UpgradableKey : "";
        // The value is drawn with the warning brush when IsFlagC is false; otherwise it keeps the
        // default color.
        AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderMaintenanceValid,
                oh.Resource.GetDetailLabelForCulture(culture) + upgradableText,
                !oh.Resource.IsFlagC ? brush : null);

        if (hasFGeneration)
        {
            // An expired key appends the localized generation-limited note after the number.
            string generationText = LicenseStatusChecker.IsExpiredKey(oh.Resource) ? " (" + Resources.GenerationLimited : "";
            AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderGenerationLimited,
                oh.Resource.DetailCode9.ToString() + generationText);
        }

        if (hasLimitingDate)
        {
            AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderLimitingSWKey,
                oh.Resource.DetailCode10.ToString());
        }

        if (hasLimitingDemands)
        {
            AddTableLine(tableDetails,
                htmlBuilder, currentRow++,
                Resources.HintLicenseHeaderLimitingDemands,
                oh.Resource.GetDetailDescriptionForCulture(culture));
        }

        // Only active Hasp, SWKey or SDX keys can add the server protection notice; other key
        // types fall through the switch with no output.
        if (oh.Resource.DetailStatus == JaldeVik.KeyStatus.Active)
        {
            switch (oh.Resource.DetailKeyType)
            {
                case JaldeVik.KeyType.KeyHasp:
                case JaldeVik.KeyType.KeySWKey:
                case JaldeVik.KeyType.KeySDX:
                {
                    // The notice is shown when bit 0x0100 of DetailCode6 is set or when the detail
                    // is flagged.
                    if ((oh.Resource.DetailCode6 & 0x0100) != 0 || oh.Resource.IsDetailFlagged)
                    {
                        var paragraphClientServer = htmlDocBuilder.AddParagraph();
                        paragraphClientServer.Align = CellAlignment.Left;
                        paragraphClientServer.Text.Append(Environment.NewLine);
                        paragraphClientServer.Text.Append(Resources.HintLicenseServerProtectionKey)
                            .Append(Environment.NewLine);

                        htmlBuilder.Append(paragraphClientServer.Text);
                    }

                    break;
                }
            }
        }

        // The error paragraph is written only when IsFlagC is false and DetailCode15 is nonzero.
        // It is added after the table in the document.
        if (!oh.Resource.IsFlagC && oh.Resource.DetailCode15 != 0)
        {
            // GetErrorText can ask for its message to be hidden; DetailText5 is still written in
            // that case.
            string errorText = LicenseHelper.GetErrorText(oh.Resource.DetailCode15, culture, out bool hideErrorText);

            var paragraph = htmlDocBuilder.AddParagraph();
            // Smaller size 10 text in the warning brush, set apart by a top margin of 5.
            paragraph.Span.FontSize = 10f;
            paragraph.Span.Brush = brush;
            paragraph.Margins[BorderSide.Top] = 5;

            if (!hideErrorText)
            {
                paragraph.Text.Append(errorText).Append(Environment.NewLine);
            }
            paragraph.Text.Append(oh.Resource.DetailText5).Append(Environment.NewLine);

            htmlBuilder.Append(paragraph.Text);
        }

        #region Resource Types

        // Without a machine-license limit the method ends here, and the table's last reserved row
        // stays empty.
        if (!hasPavDate)
        {
            return;
        }

        // Shows the feature count against the first extra quota level. For example, 5 features and
        // a level of 10 give "5 / 10", followed by the no-license text when HasAvailableLicense is
        // true.
        int numberOfFeatures = oh.Features.Count();
        int numberofAllLicenses = oh.ExtraQuotaLevels[0];
        string link = LicenseStatusChecker.HasAvailableLicense(oh) ? Resources._no_license : "";

        // currentRow now points at the table's last reserved row whatever optional rows were
        // written. In the text copy, though, this line follows any notice or error paragraph.
        AddTableLine(tableDetails,
            htmlBuilder, currentRow++,
            Resources.OrderHintHtmlWriter_WriteHintHelikos_MachineLicenses,
            $"{numberOfFeatures} / {numberofAllLicenses} {link}");

        #endregion

        #endregion
    }

    /// <summary>
    /// Writes the printer license details as a formatted table.
    /// </summary>
    /// <param name="oh">The license which will be exported.</param>
    /// <param name="htmlDocBuilder">Used to export the license.</param>
    /// <param name="htmlBuilder">Collects the plain text of the export.</param>
    /// <param name="bulletNumber">Number of the exported license.</param>
    /// <param name="culture">Used to localize text output.</param>
    /// <param name="brush">Used to highlight warnings.</param>
    private static void WriteHintPrinter(LicenseRule oh,
        DocumentBuilder htmlDocBuilder,
        StringBuilder htmlBuilder, int bulletNumber,
        CultureInfo culture, ColorBrush brush)
    {
        // Only printer rules produce output here.
        if (oh.ResourceType != LicenseResourceType.Printer)
        {
            return;
        }

        // Presence of licenses depends on the sum of all extra quota levels, while the row below
        // displays only the first level.
        bool hasLicenses = oh.ResourceType == LicenseResourceType.Printer
                           && oh.ExtraQuotaLevels.Sum() > 0;
        // A grace status whose integer value is above zero adds a status row, but only when
        // licenses are present.
        bool hasGraceStatus = hasLicenses && (int)LicenseStatusExtensions.GetGraceStatus(oh) > 0;

        int numberOfRows = (hasLicenses ? 1 : 0) + (hasGraceStatus ? 1 : 0);
        // With no rows, no table is added, so neither output changes.
        if (numberOfRows == 0)
        {
            return;
        }

        var tableDetails = htmlDocBuilder.AddTable(numberOfRows, 2, htmlDocBuilder.DefaultStyle.FontSize);
        tableDetails.SetColumnWidth(0, col1_Width);
        tableDetails.SetColumnWidth(1, col2_Width);

        int currenRow = 0;
        if (hasLicenses)
        {
            int numberOfFeatures = oh.Features.Count();
            int numberOfLicenses = oh.ExtraQuotaLevels[0];
            // Adds the including-count note when HasActiveLicense is true.
            string useCountText = LicenseStatusChecker.HasActiveLicense(oh)
                ? Resources.OrderHintHtmlWriter_WriteHintUser_IncludingCount
                : "";

            // Appears in the text as "label: n / m note".
            AddTableLine(tableDetails, htmlBuilder, currenRow++,
                Resources.HintLicenseHeaderPrinterLicenses,
                $"{numberOfFeatures} / {numberOfLicenses} {useCountText}");
        }

        if (hasGraceStatus)
        {
            // A closing period is added to the status message here.
            string statusMessage = LicenseStatusExtensions.GetStatusMessage(oh, culture, true);
            AddTableLine(tableDetails, htmlBuilder, currenRow++,
                Resources.HintLicenseHeaderPrinterStatus,
                statusMessage + ".");
        }
    }

    /// <summary>
    /// Writes the eOutput license details as a formatted table.
    /// </summary>
    /// <param name="oh">The license which will be exported.</param>
    /// <param name="htmlDocBuilder">Used to export the license.</param>
    /// <param name="htmlBuilder">Collects the plain text of the export.</param>
    /// <param name="bulletNumber">Number of the exported license.</param>
    /// <param name="culture">Used to localize text output.</param>
    /// <param name="brush">Used to highlight warnings.</param>
    private static void WriteHintEoutput(LicenseRule oh, DocumentBuilder htmlDocBuilder,
        StringBuilder htmlBuilder, int bulletNumber,
        CultureInfo culture, ColorBrush brush)
    {
        // Only eOutput rules produce output here.
        if (oh.ResourceType != LicenseResourceType.EOutput)
        {
            return;
        }

        // Only the first extra quota level counts here, whereas the printer writer sums all
        // levels.
        bool hasLicenses = oh.ResourceType == LicenseResourceType.EOutput
                           && oh.ExtraQuotaLevels[0] > 0;
        bool hasGraceStatus = hasLicenses && (int)LicenseStatusExtensions.GetGraceStatus(oh) > 0;

        int numberOfRows = (hasLicenses ? 1 : 0) + (hasGraceStatus ? 1 : 0);
        if (numberOfRows == 0)
        {
            return;
        }

        var tableDetails = htmlDocBuilder.AddTable(numberOfRows, 2, htmlDocBuilder.DefaultStyle.FontSize);
        tableDetails.SetColumnWidth(0, col1_Width);
        tableDetails.SetColumnWidth(1, col2_Width);

        int currenRow = 0;
        if (hasLicenses)
        {
            int totalLicenses = oh.ExtraQuotaLevels[0];
            // The free count is the first extra quota level minus the first quota level. For
            // example, 10 subscribed with 3 in QuotaLevels[0] shows "7 / 10" followed by the unit
            // in parentheses.
            int freeLicenses = totalLicenses - oh.QuotaLevels[0];
            AddTableLine(tableDetails, htmlBuilder, currenRow++,
                Resources.OrderHintHtmlWriter_WriteHintEoutput_SubscribedeOutputLicenses,
                $"{freeLicenses} / {totalLicenses} ({Resources.HintLicenseEOutputUnit})");
        }

        if (hasGraceStatus)
        {
            string statusMessage = LicenseStatusExtensions.GetStatusMessage(oh, culture, true);
            AddTableLine(tableDetails, htmlBuilder, currenRow++,
                Resources.HintLicenseHeaderEOutputStatus,
                statusMessage + ".");
        }
    }

    /// <summary>
    /// Adds a new table line, which contains 2 
    /// columns into parameter tableDetails.
    /// </summary>
    /// <param name="tableDetails">The table to write into.</param>
    /// <param name="htmlBuilder">Collects the plain text of the line.</param>
    /// <param name="currentRow">Line number to write the two columns.</param>
    /// <param name="col1">First column label, right aligned.</param>
    /// <param name="col2">Second column content, left aligned.</param>
    /// <param name="brush">Optional brush for the second column.</param>
    private static void AddTableLine(CellGrid tableDetails
        ,StringBuilder htmlBuilder, int currentRow, string col1
        ,string col2, ColorBrush brush = null)
    {
        // Each cell gets its own paragraph; the label is right-aligned with a right margin of 5,
        // so label and value meet at the column boundary.
        var run0 = tableDetails.GetCell(currentRow, 0).AddParagraph();
        run0.Align = CellAlignment.Right;
        run0.Margins[BorderSide.Right] = 5f;
        run0.SetText(col1);
        // The plain text mirrors the row as "label: value" plus a line break.
        htmlBuilder.Append(run0.Text).Append(": ");

        var run1 = tableDetails.GetCell(currentRow, 1).AddParagraph();
        run1.Align = CellAlignment.Left;
        run1.Margins[BorderSide.Left] = 5f;
        // A null brush leaves the value in the default color.
        if (brush != null)
        {
            run1.Span.Brush = brush;
        }
        run1.SetText(col2);
        htmlBuilder.Append(run1.Text).Append(Environment.NewLine);
    }

    /// <summary>
    /// Writes the header and the feature list of a license.
    /// </summary>
    private static void WriteHintSummary(LicenseRule oh, DocumentBuilder htmlDocBuilder,
        StringBuilder htmlBuilder, int bulletNumber,
        bool showBulletNumber, CultureInfo culture)
    {
        // Unlike WriteHintHelikos, this header is always written. With several rules it reads
        // "bullet (detail text: DetailText3)"; otherwise it reads just "detail text: DetailText3".
        var headerParagraph = htmlDocBuilder.AddParagraph();
        headerParagraph.Align = CellAlignment.Left;
        headerParagraph.Span.Borders.SetStyle(BorderStyle2.Double);
        headerParagraph.Text.Append(Environment.NewLine);
        if (showBulletNumber)
        {
            headerParagraph.Text.Append(String.Format(Resources.HintLicenseHelikosBullted, bulletNumber)).Append(" (");
        }
        headerParagraph.Text.Append(oh.Resource.GetDetailTextForCulture(culture)).Append(": ").Append(oh.Resource.DetailText3);
        if (showBulletNumber)
        {
            headerParagraph.Text.Append(")");
        }
        headerParagraph.Text.Append(Environment.NewLine);
        htmlBuilder.Append(headerParagraph.Text);

        int numberOfFeatures = oh.Features.Count();
        // One row per feature plus one more; the features fill rows 0 to count minus 1, so the
        // final row stays empty.
        var tableFeatures = htmlDocBuilder.AddTable(numberOfFeatures + 1, 2, htmlDocBuilder.DefaultStyle.FontSize);
        tableFeatures.SetColumnWidth(0, col1_Width);
        tableFeatures.SetColumnWidth(1, col2_Width);

        int currentRow = 0;
        // Features are ordered by the name and version of their first item, joined into one string
        // and compared as text. First throws if a feature has no items.
        foreach (CacheItem res in oh.Features.OrderBy(r =>
                     r.Items.First().Address.Name + " " + r.Items.First().Address.Version))
        {
            AddResourceLine(tableFeatures, htmlBuilder, currentRow++,
                res.Items.First().Address.Name,
                res.Items.First().Address.Version);
        }
    }

    /// <summary>
    /// Adds a feature line with key and description into the table.
    /// </summary>
    private static void AddResourceLine(CellGrid tableDetails,
        StringBuilder htmlBuilder, int currentRow, string col1, string col2)
    {
        // Same layout and text form as AddTableLine, without the optional brush.
        var run0 = tableDetails.GetCell(currentRow, 0).AddParagraph();
        run0.Align = CellAlignment.Right;
        run0.Margins[BorderSide.Right] = 5f;
        run0.SetText(col1);
        htmlBuilder.Append(run0.Text).Append(": ");

        var run1 = tableDetails.GetCell(currentRow, 1).AddParagraph();
        run1.Align = CellAlignment.Left;
        run1.Margins[BorderSide.Left] = 5f;
        run1.SetText(col2);
        htmlBuilder.Append(run1.Text).Append(Environment.NewLine);
    }

    /// <summary>
    /// Loads a html part to build the interactive button sheet.
    /// </summary>
    /// <param name="targetPath">The replacement tag naming the html asset.</param>
    /// <returns>The html part.</returns>
    private static string GetButtonSheetHtmlPart(
        string targetPath)
    {
        string htmlPart = string.Empty;
        // Drops the first and last character of the tag and lowercases the rest. For example, a
        // tag #SHEET# names "sheet" plus the HTML extension. A tag shorter than two characters
        // makes Substring throw.
        string resourceName = targetPath.Substring(1, targetPath.Length - 2).ToLower() +
                              Resources.HtmlFileExtension;

        // The asset is read through WPF's Application.GetResourceStream, with a URI built from the
        // tag prefix resource and the derived name.
        using (var streamResource = System.Windows.Application.GetResourceStream(
                   new Uri(Resources.HintReplacementTags + resourceName))
               .Stream)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                streamResource.CopyTo(ms);
                // The whole stream is copied into memory and decoded as UTF-8.
                htmlPart = Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        return htmlPart;
    }

    /// <summary>
    /// Returns an HTML button whose class is btn_ plus the id, or an empty string when disabled.
    /// For example, id BUY-NOW and name Buy give &lt;button
    /// class="btn_BUY-NOW"&gt;Buy&lt;/button&gt;.
    /// </summary>
    internal static string FormatFeatureNote(
        string id,
        string buttonName,
        bool buttonEnabled)
    {
        if (!buttonEnabled) return "";

        return "<button class=\"btn_" + id
                                      + "\">"
               + buttonName
               + "</button>";
    }
}
