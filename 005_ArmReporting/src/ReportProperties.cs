/*
 * Holds the colors, fonts, sizes, spacing and table settings used to lay out a PDF report with
 * MigraDoc and PdfSharp and its compression charts with OxyPlot. Nothing is set by the
 * constructor. SetDefaults gives most properties a fixed value and must run before the object is
 * useful, or the numbers stay zero, strings null and flags false. The properties are grouped by
 * report part: document, header, footer, watermark and one block each for the configuration, event
 * summary, event information, compression summary and compression graph tables.
 */
using System;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using OxyPlot;
using PdfSharp.Drawing;
using VerticalAlignment = MigraDoc.DocumentObjectModel.Tables.VerticalAlignment;

namespace ARMReporting
{
    /// <summary>
    /// Marked serializable, so a configured set can be stored and restored as a whole.
    /// </summary>
    [Serializable]
    public class ReportProperties
    {
        /// <summary>
        /// Defaults to 200 compressions over two minutes, that is 100 per minute.
        /// </summary>
        public int CompressionsFor2Minutes { get; set; }

        //rgb(0,0,139)
        public OxyColor ColorProtocol { get; set; }

        //rgb(255,140,0)
        public OxyColor ColorContinuous { get; set; }

        public OxyColor ColorPaused { get; set; }
        public OxyColor ColorStartCompression { get; set; }
        public OxyColor ColorEndCompression { get; set; }
        public OxyColor ColorCompressions { get; set; }

        /// <summary>
        /// Names a style to look up in the document. The default "Normal" is MigraDoc's built-in
        /// base paragraph style.
        /// </summary>
        public string DocStyle { get; set; }

        public string DocFontName { get; set; }

        public string TableFontName { get; set; }
        public int TableFontSize { get; set; }

        public string SmallTableFontName { get; set; }
        public int SmallTableFontSize { get; set; }

        public string WarningFontName { get; set; }
        public int WarningFontSize { get; set; }
        public bool WarningBold { get; set; }

        /// <summary>
        /// Kept as text with its unit written in, such as "5mm", not as a bare number like the
        /// other sizes.
        /// </summary>
        public string RefSpaceBefore { get; set; }

        public string RefSpaceAfter { get; set; }
        public VerticalAlignment RowVerticalAlignment { get; set; }
        //Watermark to be inserted on the front in center of ARMReports
        //Wateremark Enabling property
        public bool EnableWatermark { get; set; }
        //Watermark string content
        public string Watermark { get; set; }
        public int WatermarkFontSize { get; set; }
        public string WatermarkFontName { get; set; }
        /// <summary>
        /// Uses PdfSharp's XFontStyleEx, so the watermark is drawn with PdfSharp graphics rather
        /// than MigraDoc formatting.
        /// </summary>
        public XFontStyleEx WatermarkFontStyle { get; set; }
        /// <summary>
        /// SetDefaults does not set this or Watermark, so they stay 0 and null until assigned.
        /// </summary>
        public int DocumentVersion { get; set; }

        /// <summary>
        /// The pen outlines the watermark text and the brush fills it. Both default to
        /// semi-transparent colors.
        /// </summary>
        public XColor WatermarkPenColor { get; set; }
        public int WatermarkPenWidth { get; set; }
        public XColor WatermarkBrushColor { get; set; }

        //Each Page Document footer and header properties
        public int DocHeaderDistance { get; set; }

        public int DocFooterDistance { get; set; }
        //Header Table Spacing and alignment properties
        public int HeaderTableLeftIndent { get; set; }

        public int HeaderTableCol1Pos { get; set; }

        public int HeaderTableCol2Pos { get; set; }
        public bool HeaderTableBordersVisible { get; set; }
        public ParagraphAlignment HeaderTableDefaultAlignment { get; set; }
        public bool HeaderFontBold { get; set; }

        public int HeaderCol1FontSize { get; set; }

        public int HeaderCol2FontSize { get; set; }

        //Footer Table spacing and alignment properties
        public int FooterTableLeftIndent { get; set; }

        public int FooterTableColPos { get; set; }
        public int FooterFontSize { get; set; }
        public bool FooterTableBordersVisible { get; set; }

        //Information Table properties, this information table is used for RescueSavers
        public Color ConfigTableBordersColor { get; set; }
        public string ConfigTableStyle { get; set; }
        public double ConfigTableBordersWidth { get; set; }
        public double ConfigTableBordersLeftWidth { get; set; }
        public double ConfigTableBordersRightWidth { get; set; }
        public bool ConfigTableInnerBordersVisible { get; set; }
        public bool ConfigTableOuterBordersVisible { get; set; }
        public int ConfigTableLeftIndent { get; set; }

        public int ConfigTableColBorders { get; set; }
        
        public int ConfigTableColSize { get; set; }
        public bool ConfigTableHeadingFormat { get; set; }
        public ParagraphAlignment ConfigTableDefaultAlignment { get; set; }
        public ParagraphAlignment ConfigTableCol1Alignment { get; set; }
        public int ColTableMergeRight { get; set; }

        public bool ColTableHeaderFontBold { get; set; }
        public Color ConfigTableHeaderColor { get; set; }
        public Color ConfigTableTextColor { get; set; }
        //RescueEvents, EventSummaryTable properties, it is used for shock and cpr details of rescue events
        public Color EventSummaryTableBordersColor { get; set; }
        public string EventSummaryTableStyle { get; set; }
        public double EventSummaryTableBordersWidth { get; set; }
        public double EventSummaryTableBordersLeftWidth { get; set; }
        public double EventSummaryTableBordersRightWidth { get; set; }
        public bool EventSummaryTableBordersVisible { get; set; }
        public int EventSummaryTableColSize { get; set; }
        public int EventSummaryTableLeftIndent { get; set; }
        public bool EventSummaryTableHeadingFormat { get; set; }
        public ParagraphAlignment EventSummaryTableFormatAlignment { get; set; }
        public bool EventSummaryTableFontBold { get; set; }
        public Color EventSummaryTableShadingColor { get; set; }
        //EventInformation Table properties. For every event it will give a custom message
        public string EventInfoTableStyle { get; set; }
        public Color EventInfoTableBordersColor { get; set; }
        public double EventInfoTableBordersWidth { get; set; }
        public double EventInfoTableBordersLeftWidth { get; set; }
        public double EventInfoTableBordersRightWidth { get; set; }
        public bool EventInfoTableBordersVisible { get; set; }
        public int EventInfoTableLeftIndent { get; set; }
        public int EventInfoTableCol1Size { get; set; }
        public int EventInfoTableCol2Size { get; set; }
        public int EventInfoTableCol3Size { get; set; }
        public bool EventInfoTableFontBold { get; set; }
        public ParagraphAlignment EventInfoTableDefaultAlignment { get; set; }
        //Compression Summary Table properties, it gives number of compressions
        // delivered for rescue events as string content
        public string CompressionSummaryTableStyle { get; set; }
        public Color CompressionSummaryTableBordersColor { get; set; }
        public double CompressionSummaryTableBordersWidth { get; set; }
        public double CompressionSummaryTableBordersLeftWidth { get; set; }
        public double CompressionSummaryTableBordersRightWidth { get; set; }
        public bool CompressionSummaryTableBordersVisible { get; set; }
        public int CompressionSummaryTableLeftIndent { get; set; }
        public ParagraphAlignment CompressionSummaryTableFormatAlignment { get; set; }
        public bool CompressionSummaryTableFontBold { get; set; }
        public bool CompressionSummaryTableHeadingFormat { get; set; }
        public Color CompressionSummaryTableShadingColor { get; set; }
        public ParagraphAlignment CompressionSummaryTableDefaultAlignment { get; set; }
        //Compression Graph Table properties, it gives number of compressions graph
        // delivered for rescue events as graph 
        public Color CompressionGraphTableBordersColor { get; set; }
        /// <summary>
        /// SetDefaults does not set CompressionGraphTableColBorders or
        /// CompressionGraphTableColSize, so both stay 0.
        /// </summary>
        public string CompressionGraphTableStyle { get; set; }
        public double CompressionGraphTableBordersWidth { get; set; }
        public double CompressionGraphTableBordersLeftWidth { get; set; }
        public double CompressionGraphTableBordersRightWidth { get; set; }
        public bool CompressionGraphTableBordersVisible { get; set; }
        public int CompressionGraphTableLeftIndent { get; set; }
        public int CompressionGraphTableColBorders { get; set; }
        public int CompressionGraphTableColSize { get; set; }
        public bool CompressionGraphTableFontBold { get; set; }
        public bool CompressionGraphTableHeadingFormat { get; set; }
        public Color CompressionGraphTableShadingColor { get; set; }
        public ParagraphAlignment CompressionGraphTableFormatAlignment { get; set; }
        public ParagraphAlignment CompressionGraphTableDefaultAlignment { get; set; }


        /// <summary>
        /// Leaves every property at its type default. Call SetDefaults afterwards to get usable
        /// values.
        /// </summary>
        public ReportProperties()
        {
        }

        /// <summary>
        /// Each call overwrites the listed properties with the same fixed values and discards any
        /// earlier settings. Properties not listed here keep whatever they held.
        /// </summary>
        public void SetDefaults()
        {

            CompressionsFor2Minutes = 200;
            // The protocol line is dark blue and continuous compressions are orange, matching the
            // rgb notes beside those properties.
            ColorProtocol = OxyColor.FromRgb(0, 0, 139);
            ColorContinuous = OxyColor.FromRgb(255, 140, 0);
            // Paused periods, compression start, compression end and the compression series each
            // get a named OxyPlot color, so they can be told apart on one chart.
            ColorPaused = OxyPlot.OxyColors.DimGray;
            ColorStartCompression = OxyPlot.OxyColors.Green;
            ColorEndCompression = OxyPlot.OxyColors.Red;
            ColorCompressions = OxyPlot.OxyColors.SteelBlue;

            DocStyle = "Normal";
            // All text defaults to the Poppins font, so that font must be available when the
            // document is rendered.
            DocFontName = "Poppins";
            TableFontName = "Poppins";
            TableFontSize = 8;
            SmallTableFontName = "Poppins";
            SmallTableFontSize = 8;
            WarningFontName = "Poppins";
            WarningFontSize = 10;
            WarningBold = true;

            // Both spacing values share one string, so the spacing before and after is 5mm.
            RefSpaceBefore = RefSpaceAfter = "5mm";

            RowVerticalAlignment = VerticalAlignment.Center;
            
            DocHeaderDistance = 20;
            DocFooterDistance = 20;

            // Header, footer and event information tables share a negative indent of -40, while
            // the other tables are indented right.
            HeaderTableLeftIndent = -40;
            // The two header columns add up to 570 + 170 = 740.
            HeaderTableCol1Pos = 570;
            HeaderTableCol2Pos = 170;
            HeaderTableBordersVisible = false;
            HeaderTableDefaultAlignment =  ParagraphAlignment.Left; 
            HeaderFontBold = true;
            HeaderCol1FontSize = 8;
            HeaderCol2FontSize = 8;

            FooterTableLeftIndent = -40;
            FooterTableColPos = 130;
            FooterFontSize = 7;
            FooterTableBordersVisible = false;

            ConfigTableBordersColor = new Color(0, 0, 0);
            ConfigTableStyle = "Table";
            ConfigTableBordersWidth = 0.25;
            ConfigTableBordersLeftWidth = 0.5;
            ConfigTableBordersRightWidth = 0.5;
            ConfigTableOuterBordersVisible = true;
            ConfigTableInnerBordersVisible = false;
            ConfigTableLeftIndent = 60;

            ConfigTableHeadingFormat = true;
            ConfigTableColBorders = 5;
            ConfigTableColSize = 130;
            ConfigTableDefaultAlignment = ParagraphAlignment.Left;
            ConfigTableCol1Alignment = ParagraphAlignment.Justify;
            ColTableMergeRight = 4;
            ColTableHeaderFontBold = true;
            ConfigTableHeaderColor = Colors.LightGray;
            // In MigraDoc CMYK, where each part runs 0 to 100, full key with no cyan, magenta or
            // yellow is solid black.
            ConfigTableTextColor = Color.FromCmyk(0, 0, 0, 100);

            EnableWatermark = false;
            WatermarkFontName = "Poppins";
            WatermarkFontSize = 80;
            WatermarkFontStyle = XFontStyleEx.BoldItalic;
            // The first argument is alpha on a 0 to 255 scale, so 50 leaves the watermark outline
            // about 20 percent opaque.
            WatermarkPenColor = XColor.FromArgb(50, 75, 0, 130);
            WatermarkPenWidth = 3;
            // The watermark fill uses the same alpha of 50, so text under it stays readable.
            WatermarkBrushColor = XColor.FromArgb(50, 106, 90, 205);


            // The event summary, event information and compression tables all default to black
            // borders 0.25 wide with 0.5 left and right edges, and inner borders hidden.
            EventSummaryTableBordersColor = new Color(0, 0, 0);
            EventSummaryTableStyle = "Table";
            EventSummaryTableBordersWidth = 0.25;
            EventSummaryTableBordersLeftWidth = 0.5;
            EventSummaryTableBordersRightWidth = 0.5;
            EventSummaryTableBordersVisible = false;
            EventSummaryTableHeadingFormat = true;
            EventSummaryTableFormatAlignment = ParagraphAlignment.Left;
            EventSummaryTableFontBold = true;
            EventSummaryTableShadingColor = Colors.LightGray;
            // The event summary and compression summary tables share a left indent of 125.
            EventSummaryTableColSize = 200;
            EventSummaryTableLeftIndent = 125;

            EventInfoTableStyle = "Table";
            EventInfoTableBordersColor = new Color(0, 0, 0);
            EventInfoTableBordersWidth = 0.25;
            EventInfoTableBordersLeftWidth = 0.5;
            EventInfoTableBordersRightWidth = 0.5;
            EventInfoTableBordersVisible = false;
            EventInfoTableLeftIndent = -40;
            // The three event information columns add up to 160 + 360 + 210 = 730.
            EventInfoTableCol1Size = 160;
            EventInfoTableCol2Size = 360;
            EventInfoTableCol3Size = 210;
            EventInfoTableFontBold = true;
            EventInfoTableDefaultAlignment =  ParagraphAlignment.Left;

            CompressionSummaryTableStyle = "Table";
            CompressionSummaryTableBordersColor = new Color(0, 0, 0);
            CompressionSummaryTableBordersWidth = 0.25;
            CompressionSummaryTableBordersLeftWidth = 0.5;
            CompressionSummaryTableBordersRightWidth = 0.5;
            CompressionSummaryTableBordersVisible = false;
            CompressionSummaryTableLeftIndent = 125;
            CompressionSummaryTableFontBold = true;
            CompressionSummaryTableHeadingFormat = true;
            CompressionSummaryTableShadingColor = Colors.LightGray;
            CompressionSummaryTableFormatAlignment = ParagraphAlignment.Center;
            CompressionSummaryTableDefaultAlignment = ParagraphAlignment.Left;

            // This is the only table block that defaults to the "TableSmall" style. The others use
            // "Table".
            CompressionGraphTableStyle = "TableSmall";
            CompressionGraphTableBordersColor = new Color(0, 0, 0);
            CompressionGraphTableBordersWidth = 0.25;
            CompressionGraphTableBordersLeftWidth = 0.5;
            CompressionGraphTableBordersRightWidth = 0.5;
            CompressionGraphTableBordersVisible = false;
            CompressionGraphTableLeftIndent =  60;
            CompressionGraphTableFontBold = true;
            CompressionGraphTableHeadingFormat = true;
            CompressionGraphTableShadingColor = Colors.LightGray;
            CompressionGraphTableFormatAlignment =  ParagraphAlignment.Center;
            CompressionGraphTableDefaultAlignment = ParagraphAlignment.Left;


       }
    }
}
