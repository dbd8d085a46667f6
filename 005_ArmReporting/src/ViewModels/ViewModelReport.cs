/*
 * Builds a landscape PDF event summary report from one processed device event and saves it to
 * disk, all within the constructor. The constructor copies event figures and image paths from
 * whichever of the two report processors it receives, and copies layout defaults from a fresh
 * ReportProperties. It then builds the MigraDoc document, defines its named styles, renders it and
 * saves the file. CreatePage adds the sections in a fixed order, and that order matters: the
 * configuration section stores the serial number and clock offset that the file name and event
 * times read later. The public accessors only return the built document and the saved file's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using ARMCommonUtils;

using ArmReporting.Helpers.DataProcessors;

using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Shapes;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;

using OxyPlot;

using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;


namespace ArmReporting.ViewModels
{
	/// <summary>
	/// Every layout property below is set from ReportProperties defaults in the constructor and
	/// read while the document is built in that same constructor. Assigning one afterwards
	/// therefore changes nothing in the saved PDF unless CreateDocument is called again.
	/// </summary>
	public class ViewModelReport
	{
        /// <summary>
        /// Copied from the RML processor; set to zero for RMH input.
        /// </summary>
        public double startPos = 0;
        /// <summary>
        /// Holds the document that CreateDocument builds. DefineStyles adds its styles to this same
        /// instance, so the field has to be set before DefineStyles runs.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Document document = null;
        /// <summary>
        /// At most one of rml and rmh is set, matching the exact runtime type of the processor; the
        /// other stays null.
        /// </summary>
        private RmlDataReportProcessor rml = null;
        private RmhDataReportProcessor rmh = null;
        /// <summary>
        /// The event whose times, errors and tags fill the event summary and event information
        /// tables. If the processor matched neither type it stays null, and building the event
        /// summary then throws out of the constructor.
        /// </summary>
        private DataCollection selectedEvent;
        public int CompressionsFor2Minutes { get; set; }
        public OxyColor ColorProtocol { get; set; }
        public OxyColor ColorContinuous { get; set; }
        public OxyColor ColorPaused { get; set; }
        public OxyColor ColorStartCompression { get; set; }
        public OxyColor ColorEndCompression { get; set; }
        public OxyColor ColorCompressions { get; set; }
        public string DocStyle { get; set; }
        public string DocFontName { get; set; }
        public string TableFontName { get; set; }
        public int TableFontSize { get; set; }
        public string SmallTableFontName { get; set; }
        public int SmallTableFontSize { get; set; }
        public string WarningFontName { get; set; }
        public int WarningFontSize { get; set; }
        public bool WarningBold { get; set; }
        public string RefSpaceBefore { get; set; }
        public string RefSpaceAfter { get; set; }
        /// <summary>
        /// Applied as the vertical alignment of most body cells across all the tables.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Tables.VerticalAlignment RowVerticalAlignment { get; set; }
        public int DocHeaderDistance { get; set; }
        public int DocFooterDistance { get; set; }
        public int HeaderTableLeftIndent { get; set; }
        public int HeaderTableCol1Pos { get; set; }
        public int HeaderTableCol2Pos { get; set; }
        public bool HeaderTableBordersVisible { get; set; }
        public ParagraphAlignment HeaderTableDefaultAlignment { get; set; }
        public bool HeaderFontBold { get; set; }
        public int HeaderCol1FontSize { get; set; }
        public int HeaderCol2FontSize { get; set; }
        public int FooterTableLeftIndent { get; set; }
        public int FooterTableColPos { get; set; }
        public int FooterFontSize { get; set; }
        public bool FooterTableBordersVisible { get; set; }
        public Color ConfigTableBordersColor { get; set; }
        public string ConfigTableStyle { get; set; }
        public double ConfigTableBordersWidth { get; set; }
        public double ConfigTableBordersLeftWidth { get; set; }
        public double ConfigTableBordersRightWidth { get; set; }
        public bool ConfigTableOuterBordersVisible { get; set; }
        public bool ConfigTableInnerBordersVisible { get; set; }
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
        public bool EnableWatermark { get; set; }
        public string Watermark { get; set; }
        public int WatermarkFontSize { get; set; }
        public string WatermarkFontName { get; set; }
        public XFontStyleEx WatermarkFontStyle { get; set; }
        public XColor WatermarkPenColor { get; set; }
        public int WatermarkPenWidth { get; set; }
        public XColor WatermarkBrushColor { get; set; }
        // Event Summary Table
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
        // Event Information Table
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
        // Compression Summary Table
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
        // Compression Graph Table
        public Color CompressionGraphTableBordersColor { get; set; }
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
        /// "RML" or "RMH" depending on the processor, shown in the footer's File Type cell.
        /// </summary>
        private string reportType = "";
        /// <summary>
        /// Set only after the PDF has been saved. If creating a directory or saving fails, the
        /// empty catch in the constructor leaves it empty, and GetLastPDF and ReportFileName both
        /// return that empty string.
        /// </summary>
        private string reportFileName = "";
        /// <summary>
        /// Filled from the config manager inside CreateConfigurationSettingsSection. The
        /// constructor reads it after CreateDocument for the subfolder and file name, so it is
        /// still empty before the document is built.
        /// </summary>
        private string armSerialNumber = "";
        public string ReportFileName { get { return reportFileName; } }
        /// <summary>
        /// Paths of the compression timeline images, replaced in the constructor by the processor's
        /// list. With no entries, CreatePage leaves out the compression summary, pie chart and
        /// graph sections.
        /// </summary>
        private readonly List<string> imageFileNames = new();

        /// <summary>
        /// Image paths for the compression fraction pie chart and the timeline legend. A readonly
        /// field can still be assigned in the constructor, which is the only place these are set.
        /// </summary>
        private readonly string compressionFractionPieChart = "";
        private readonly string eventTimelineLegend = "";

        public string piTimeChartLegend = "";
        public string piCompressionFractionsLegend = "";
        public string compressionLegend = "";

        /// <summary>
        /// The caller's parameters. The constructor writes UseLocalTime back into this object from
        /// the processor's own setting.
        /// </summary>
        private readonly ViewModelReportParams viewRptParams;
        DateTime eventStartDate;
        DateTime eventEndDate;
        DateTime reportDate;
        /// <summary>
        /// The ARM download time minus the PC download time, set in
        /// CreateConfigurationSettingsSection and subtracted by TimeDefinition when local time is
        /// shown.
        /// </summary>
        TimeSpan CustomerDiff;

        /// <summary>
        /// Compression figures copied from the processor. The compression summary derives its
        /// percentages and average rate from totalTimePaused, activeDuration and
        /// totalCompressionCount.
        /// </summary>
        double compressionTime;
        double compressionFraction;
        int totalCompressionCount;
        int tenSecondPauseCount;
        int twentySecondPauseCount;
        TimeSpan longestPause;
        TimeSpan totalTimePaused;
        TimeSpan activeDuration;
        /// <summary>
        /// Built with SetDefaults in the constructor; its values are copied one by one into the
        /// public layout properties.
        /// </summary>
        readonly ARMReporting.ReportProperties rptProperties;
        public List<string> ImageFilenames { get => imageFileNames; }

        /// <summary>
        /// compressionDepth decides whether the average depth row appears, while
        /// averageCompressionDepth is the value that row shows.
        /// </summary>
        public double compressionDepth = 0;
        public double averageCompressionDepth = 0;

        /// <summary>
        /// Does all the work: copies the data, builds and renders the document, and saves it. Only
        /// the directory and save step is wrapped in a try, so an exception raised while building
        /// or rendering reaches the caller and no file is written.
        /// </summary>
        public ViewModelReport(ViewModelReportParams rptParams)
        {
            viewRptParams = rptParams;
            // GetType compared with typeof matches exact types only, so a subclass of either
            // processor falls into neither branch and the copied fields keep their defaults.
            if (viewRptParams.ReportProcessor.GetType() == typeof(RmlDataReportProcessor))
            {
                rml = (RmlDataReportProcessor)viewRptParams.ReportProcessor;
                reportType = "RML";
                eventStartDate = rml.EventStartDate;
                eventEndDate = rml.EventEndDate;
                imageFileNames = rml.compressionTimeLineGraphs;
                // The processor's time setting goes into the shared params. That setting later
                // chooses the Local or UTC labels and whether TimeDefinition shifts event times.
                viewRptParams.UseLocalTime = rml.localTime;
                longestPause = rml.longestPause;
                totalTimePaused = rml.totalTimePaused;
                compressionTime = rml.compressionTime;
                totalCompressionCount = rml.TotalCompressionCount;
                activeDuration = rml.activeDuration;
                tenSecondPauseCount = rml.tenSecondPauseCount;
                twentySecondPauseCount = rml.twentySecondPauseCount;
                compressionFractionPieChart = rml.compressionFractionPieChart;
                eventTimelineLegend = rml.eventTimelineLegend;
                piTimeChartLegend = rml.piTimeChartLegend;
                piCompressionFractionsLegend = rml.piCompressionFractionsLegend;
                compressionFraction = rml.compressionFraction;
                selectedEvent = rml.selectedEvent;
                compressionLegend = rml.compressionLegend;
                compressionDepth = rml.compressionDepth;
                // Only the RML branch takes startPos from its processor; the RMH branch sets it to
                // 0.
                startPos = rml.startPos;
                averageCompressionDepth = rml.averageCompressionDepth;
            }
            else if (viewRptParams.ReportProcessor.GetType() == typeof(RmhDataReportProcessor))
            {
                rmh = (RmhDataReportProcessor)viewRptParams.ReportProcessor;
                reportType = "RMH";
                eventStartDate = rmh.EventStartDate;
                eventEndDate = rmh.EventEndDate;
                imageFileNames = rmh.compressionTimeLineGraphs;
                viewRptParams.UseLocalTime = rmh.localTime;
                longestPause = rmh.longestPause;
                totalTimePaused = rmh.totalTimePaused;
                compressionTime = rmh.CompressionTime;
                totalCompressionCount = rmh.totalCompressionCount;
                activeDuration = rmh.activeDuration;
                tenSecondPauseCount = rmh.tenSecondPauseCount;
                twentySecondPauseCount = rmh.twentySecondPauseCount;
                compressionFractionPieChart = rmh.compressionFractionPieChart;
                eventTimelineLegend = rmh.eventTimelineLegend;
                piTimeChartLegend = rmh.piTimeChartLegend;
                piCompressionFractionsLegend = rmh.piCompressionFractionsLegend;
                compressionFraction = rmh.compressionFraction;
                selectedEvent = rmh.selectedEvent;
                compressionLegend = rmh.compressionLegend;
                compressionDepth = rmh.compressionDepth;
                startPos = 0;
                averageCompressionDepth = rmh.averageCompressionDepth;
            }
            // A new defaults object is made for each report. Each value is copied into the
            // matching public property below, and those properties are what the layout methods
            // read.
            rptProperties = new ARMReporting.ReportProperties();
            rptProperties.SetDefaults();
            CompressionsFor2Minutes = rptProperties.CompressionsFor2Minutes;
            ColorProtocol = rptProperties.ColorProtocol;
            ColorContinuous = rptProperties.ColorContinuous;
            ColorPaused = rptProperties.ColorPaused;
            ColorStartCompression = rptProperties.ColorStartCompression;
            ColorEndCompression = rptProperties.ColorEndCompression;
            ColorCompressions = rptProperties.ColorCompressions;
            DocStyle = rptProperties.DocStyle;
            DocFontName = rptProperties.DocFontName;
            TableFontName = rptProperties.TableFontName;
            TableFontSize = rptProperties.TableFontSize;
            SmallTableFontName = rptProperties.SmallTableFontName;
            SmallTableFontSize = rptProperties.SmallTableFontSize;
            WarningFontName = rptProperties.WarningFontName;
            WarningFontSize = rptProperties.WarningFontSize;
            WarningBold = rptProperties.WarningBold;
            RefSpaceBefore = rptProperties.RefSpaceBefore;
            RefSpaceAfter = rptProperties.RefSpaceAfter;
            RowVerticalAlignment = rptProperties.RowVerticalAlignment;

            DocHeaderDistance = rptProperties.DocHeaderDistance;
            DocFooterDistance = rptProperties.DocFooterDistance;
            HeaderTableLeftIndent = rptProperties.HeaderTableLeftIndent;
            HeaderTableCol1Pos = rptProperties.HeaderTableCol1Pos;
            HeaderTableCol2Pos = rptProperties.HeaderTableCol2Pos;
            HeaderTableBordersVisible = rptProperties.HeaderTableBordersVisible;
            HeaderTableDefaultAlignment = rptProperties.HeaderTableDefaultAlignment;
            HeaderFontBold = rptProperties.HeaderFontBold;
            HeaderCol1FontSize = rptProperties.HeaderCol1FontSize;
            HeaderCol2FontSize = rptProperties.HeaderCol2FontSize;
            FooterTableLeftIndent = rptProperties.FooterTableLeftIndent;
            FooterTableColPos = rptProperties.FooterTableColPos;
            FooterFontSize = rptProperties.FooterFontSize;
            FooterTableBordersVisible = rptProperties.FooterTableBordersVisible;
            ConfigTableBordersColor = rptProperties.ConfigTableBordersColor;
            ConfigTableStyle = rptProperties.ConfigTableStyle;
            ConfigTableBordersWidth = rptProperties.ConfigTableBordersWidth;
            ConfigTableBordersLeftWidth = rptProperties.ConfigTableBordersLeftWidth;
            ConfigTableBordersRightWidth = rptProperties.ConfigTableBordersRightWidth;
            ConfigTableOuterBordersVisible = rptProperties.ConfigTableOuterBordersVisible;
            ConfigTableInnerBordersVisible = rptProperties.ConfigTableInnerBordersVisible;
            ConfigTableLeftIndent = rptProperties.ConfigTableLeftIndent;
            ConfigTableHeadingFormat = rptProperties.ConfigTableHeadingFormat;
            ConfigTableColBorders = rptProperties.ConfigTableColBorders;
            ConfigTableColSize = rptProperties.ConfigTableColSize;
            ConfigTableDefaultAlignment = rptProperties.ConfigTableDefaultAlignment;
            ConfigTableCol1Alignment = rptProperties.ConfigTableCol1Alignment;
            ColTableMergeRight = rptProperties.ColTableMergeRight;
            ColTableHeaderFontBold = rptProperties.ColTableHeaderFontBold;
            ConfigTableHeaderColor = rptProperties.ConfigTableHeaderColor;
            ConfigTableTextColor = rptProperties.ConfigTableTextColor;
            EnableWatermark = rptProperties.EnableWatermark;
            WatermarkFontName = rptProperties.WatermarkFontName;
            WatermarkFontSize = rptProperties.WatermarkFontSize;
            WatermarkFontStyle = rptProperties.WatermarkFontStyle;
            WatermarkPenColor = rptProperties.WatermarkPenColor;
            WatermarkPenWidth = rptProperties.WatermarkPenWidth;
            WatermarkBrushColor = rptProperties.WatermarkBrushColor;
            EventSummaryTableBordersColor = rptProperties.EventSummaryTableBordersColor;
            EventSummaryTableStyle = rptProperties.EventSummaryTableStyle;
            EventSummaryTableBordersWidth = rptProperties.EventSummaryTableBordersWidth;
            EventSummaryTableBordersLeftWidth = rptProperties.EventSummaryTableBordersLeftWidth;
            EventSummaryTableBordersRightWidth = rptProperties.EventSummaryTableBordersRightWidth;
            EventSummaryTableBordersVisible = rptProperties.EventSummaryTableBordersVisible;
            EventSummaryTableColSize = rptProperties.EventSummaryTableColSize;
            EventSummaryTableLeftIndent = rptProperties.EventSummaryTableLeftIndent;
            EventSummaryTableHeadingFormat = rptProperties.EventSummaryTableHeadingFormat;
            EventSummaryTableFormatAlignment = rptProperties.EventSummaryTableFormatAlignment;
            EventSummaryTableFontBold = rptProperties.EventSummaryTableFontBold;
            EventSummaryTableShadingColor = rptProperties.EventSummaryTableShadingColor;
            EventInfoTableStyle = rptProperties.EventInfoTableStyle;
            EventInfoTableBordersColor = rptProperties.EventInfoTableBordersColor;
            EventInfoTableBordersWidth = rptProperties.EventInfoTableBordersWidth;
            EventInfoTableBordersLeftWidth = rptProperties.EventInfoTableBordersLeftWidth;
            EventInfoTableBordersRightWidth = rptProperties.EventInfoTableBordersRightWidth;
            EventInfoTableBordersVisible = rptProperties.EventInfoTableBordersVisible;
            EventInfoTableLeftIndent = rptProperties.EventInfoTableLeftIndent;
            EventInfoTableCol1Size = rptProperties.EventInfoTableCol1Size;
            EventInfoTableCol2Size = rptProperties.EventInfoTableCol2Size;
            EventInfoTableCol3Size = rptProperties.EventInfoTableCol3Size;
            EventInfoTableFontBold = rptProperties.EventInfoTableFontBold;
            EventInfoTableDefaultAlignment = rptProperties.EventInfoTableDefaultAlignment;
            CompressionSummaryTableStyle = rptProperties.CompressionSummaryTableStyle;
            CompressionSummaryTableBordersColor = rptProperties.CompressionSummaryTableBordersColor;
            CompressionSummaryTableBordersWidth = rptProperties.CompressionSummaryTableBordersWidth;
            CompressionSummaryTableBordersLeftWidth = rptProperties.CompressionSummaryTableBordersLeftWidth;
            CompressionSummaryTableBordersRightWidth = rptProperties.CompressionSummaryTableBordersRightWidth;
            CompressionSummaryTableBordersVisible = rptProperties.CompressionSummaryTableBordersVisible;
            CompressionSummaryTableLeftIndent = rptProperties.CompressionSummaryTableLeftIndent;
            CompressionSummaryTableFontBold = rptProperties.CompressionSummaryTableFontBold;
            CompressionSummaryTableHeadingFormat = rptProperties.CompressionSummaryTableHeadingFormat;
            CompressionSummaryTableShadingColor = rptProperties.CompressionSummaryTableShadingColor;
            CompressionSummaryTableFormatAlignment = rptProperties.CompressionSummaryTableFormatAlignment;
            CompressionSummaryTableDefaultAlignment = rptProperties.CompressionSummaryTableDefaultAlignment;
            CompressionGraphTableStyle = rptProperties.CompressionGraphTableStyle;
            CompressionGraphTableBordersColor = rptProperties.CompressionGraphTableBordersColor;
            CompressionGraphTableBordersWidth = rptProperties.CompressionGraphTableBordersWidth;
            CompressionGraphTableBordersLeftWidth = rptProperties.CompressionGraphTableBordersLeftWidth;
            CompressionGraphTableBordersRightWidth = rptProperties.CompressionGraphTableBordersRightWidth;
            CompressionGraphTableBordersVisible = rptProperties.CompressionGraphTableBordersVisible;
            CompressionGraphTableLeftIndent = rptProperties.CompressionGraphTableLeftIndent;
            CompressionGraphTableFontBold = rptProperties.CompressionGraphTableFontBold;
            CompressionGraphTableHeadingFormat = rptProperties.CompressionGraphTableHeadingFormat;
            CompressionGraphTableShadingColor = rptProperties.CompressionGraphTableShadingColor;
            CompressionGraphTableFormatAlignment = rptProperties.CompressionGraphTableFormatAlignment;
            CompressionGraphTableDefaultAlignment = rptProperties.CompressionGraphTableDefaultAlignment;

            //..Set reporting date time and output path filename (minus path)
            reportDate = DateTime.Now;
            // The base file name comes from the event start time in the pattern yyyy-MM-ddTHHmmss.
            // The time part has no colons, which Windows does not allow in file names.
            string reportFileBasename = eventStartDate.ToString("yyyy-MM-ddTHHmmss");

            // PDFsharp resolves no platform font off Windows; its failsafe resolver stands in there.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && PdfSharp.Fonts.GlobalFontSettings.FontResolver == null)
                PdfSharp.Fonts.GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            //..Instantiate MigraDoc document
            document = CreateDocument();

            // CreateDocument has already run by this point, which also filled armSerialNumber for
            // the folder and file names below. Colors are written to the PDF as CMYK.
            document.UseCmykColor = true;

            //..This is the file type we want to output
            string fileTail = armSerialNumber + "_" + reportFileBasename;
            // ReportID is appended only when it is neither null nor empty. For example, serial
            // "S1" and ID "7" give "S1_<start>_7", while an empty ID gives "S1_<start>".
            if (viewRptParams.ReportID != "" && viewRptParams.ReportID != null) fileTail += "_" + viewRptParams.ReportID;

            // The extension is kept apart from the name so that a "(n)" suffix can be placed
            // before it when a file already exists.
            string fileType = ".pdf";

            //..Set styles definitions
            DefineStyles();

            //..Generate report document
            PdfDocumentRenderer pdfRenderer = new(true) { Document = document };
            // Lays out the whole document in memory. The tables refer to the "TableSmall" and
            // "Warning" styles by name, so DefineStyles must have run first. Nothing reaches disk
            // until Save below.
            pdfRenderer.RenderDocument();

            //..Create the report output directories and save the report
            try
            {
                // The output path is ReportDirectory, then a folder named after the device serial,
                // then fileTail, with no extension yet.
                string outputFilename = Path.Combine(viewRptParams.ReportDirectory, armSerialNumber, fileTail);
                // Creates the base report directory first, then the per-serial folder inside it,
                // so each device's reports are kept in their own folder.
                if (!Directory.Exists(viewRptParams.ReportDirectory))
                {
                    Directory.CreateDirectory(viewRptParams.ReportDirectory);
                }
                string reportDirectory = Path.Combine(viewRptParams.ReportDirectory, armSerialNumber);
                if (!Directory.Exists(reportDirectory))
                {
                    Directory.CreateDirectory(reportDirectory);
                }
                int fileTry = 1; // test to see if the filename already exists!
                string outputFile = outputFilename + fileType;
                // Never overwrites an existing report. If "name.pdf" exists it tries
                // "name(1).pdf", then "name(2).pdf", and so on until it finds a free name.
                while (File.Exists(outputFile))
                {
                    outputFile = outputFilename + "(" + fileTry.ToString() + ")" + fileType;
                    fileTry++;
                }
                // reportFileName is assigned only after Save returns, so it names a file that was
                // actually written.
                pdfRenderer.PdfDocument.Save(outputFile);
                reportFileName = outputFile;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the document from the latest CreateDocument call, which is normally the one
        /// built by the constructor.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Document GetLastDocument()
        {
            return document;
        }
        /// <summary>
        /// Path of the saved PDF, or an empty string if saving failed.
        /// </summary>
        public string GetLastPDF()
        {
            return reportFileName;
        }
        /// <summary>
        /// Builds a complete new document through CreatePage and stores it in the field. It does
        /// not call DefineStyles, so a document rebuilt by a later call lacks the named styles
        /// until DefineStyles is run on it.
        /// </summary>
        public MigraDoc.DocumentObjectModel.Document CreateDocument()
        {
            document = new MigraDoc.DocumentObjectModel.Document();
            document = CreatePage();
            return document;
        }
        /// <summary>
        /// Opens an existing PDF file and draws outlined, filled text across the centre of every
        /// page, over the existing content. It then saves the result back under the same file name.
        /// </summary>
        private void WaterMark(string filename)
        {
            XFont font = new(
                WatermarkFontName,
                WatermarkFontSize,
                WatermarkFontStyle
            );

            // The file is opened from disk, so this works on a PDF that has already been saved,
            // such as the one written by the constructor. A PDF version below 1.4 is raised to
            // 1.4.
            PdfDocument pdfDoc = PdfReader.Open(filename);
            if (pdfDoc.Version < 14)
                pdfDoc.Version = 14;

            for (int i = 0; i < pdfDoc.Pages.Count; i++)
            {
                PdfPage oPage = pdfDoc.Pages[i];

                // Append mode draws over the existing page content rather than underneath it.
                XGraphics gfx = XGraphics.FromPdfPage(
                    oPage,
                    XGraphicsPdfPageOptions.Append
                );

                // Measured with the configured watermark font name, size and style. The resulting
                // width and height set the centred starting point below.
                XSize size = gfx.MeasureString(
                    "DRAFT · DRAFT · DRAFT",
                    font
                );

                // Calculate position
                gfx.TranslateTransform(
                    oPage.Width / 2,
                    oPage.Height / 2
                );

                // The translate, rotate, translate-back sequence rotates about the page centre.
                // The angle follows the page diagonal: on a 792 by 612 point landscape Letter
                // page, atan(612/792) is about 37.7 degrees. It is negated so the text rises from
                // lower left to upper right.
                gfx.RotateTransform(
                    -Math.Atan(oPage.Height / (double)oPage.Width) * 180 / Math.PI
                );

                gfx.TranslateTransform(
                    -oPage.Width / 2,
                    -oPage.Height / 2
                );

                // The text is added as an outline path in the configured font's family, but at a
                // fixed 80 points in bold italic. Its start point is the top-left corner that
                // would centre a box of the measured size.
                XGraphicsPath xGraphPath = new();
                xGraphPath.AddString(
                    "DRAFT · DRAFT · DRAFT",
                    font.FontFamily,
                    XFontStyleEx.BoldItalic,
                    80,
                    new XPoint(
                        (oPage.Width - size.Width) / 2,
                        (oPage.Height - size.Height) / 2
                    ),
                    XStringFormats.Default
                );

                // A path drawn with both a pen and a brush gets a stroked outline and filled
                // letters. The pen takes the configured colour, with its width fixed at 3.
                XPen xPen = new(WatermarkPenColor, 3);
                XBrush xBrush = new XSolidBrush(WatermarkBrushColor);
                // Draw the string
                gfx.DrawPath(xPen, xBrush, xGraphPath);
            }

            // Saves over the file that was opened.
            pdfDoc.Save(filename);
        }
        /// <summary>
        /// Creates a fresh document and adds its sections in reading order. The configuration
        /// section must come first because it sets armSerialNumber and CustomerDiff. The event
        /// information section, built last, shows times through TimeDefinition, which subtracts
        /// CustomerDiff.
        /// </summary>
        private MigraDoc.DocumentObjectModel.Document CreatePage()
        {
            MigraDoc.DocumentObjectModel.Document document = new();
            Section section = new();
            Paragraph paragraph = new();

            // DocumentSettings replaces the local section with one added to the document and hands
            // it back through the ref. Every section method that follows adds its content to that
            // section.
            DocumentSettings(ref document, ref section, ref paragraph);
            CreateConfigurationSettingsSection(ref section, ref paragraph);
            // Empty paragraphs with line breaks put vertical space between the tables.
            section.AddParagraph().AddLineBreak();
            CreateEventSummarySection(ref section, ref paragraph);
            section.AddParagraph().AddLineBreak();
            // All three compression blocks check imageFileNames. With no timeline images, the
            // report has only the configuration, event summary and event information tables.
            if (imageFileNames.Count > 0)
            {
                CreateCompressionSummarySection(ref section, ref paragraph);
                Paragraph para = section.AddParagraph();
                para.AddLineBreak();
                para.AddLineBreak();
            }
            if (imageFileNames.Count > 0) {
                CreateCompressionPieChartsSection(ref section, ref paragraph);
            }
            if (imageFileNames.Count > 0) {
                CreateCompressionGraphSection(ref section, ref paragraph, imageFileNames);
            }
            // Event information goes into a new section, which MigraDoc starts on a new page.
            CreateEventInformationSection(ref document, ref section);
            return document;
        }
        private void DocumentSettings(ref MigraDoc.DocumentObjectModel.Document document, ref Section section, ref Paragraph paragraph)
        {
            //..The Default Page Setup is used for all Sections...
            section.PageSetup.PageFormat = PageFormat.Letter;
            // These two settings apply to the section passed in, which is not yet part of the
            // document. The section added below sets up its own Letter landscape page.
            section.PageSetup.Orientation = Orientation.Landscape;

            // MigraDoc 6 freezes DefaultPageSetup, so the distances go on the added section's setup.
            section = document.AddSection();
            // Header and footer distances are given in points.
            section.PageSetup.HeaderDistance = Unit.FromPoint(DocHeaderDistance);
            section.PageSetup.FooterDistance = Unit.FromPoint(DocFooterDistance);

            section.PageSetup.PageFormat = PageFormat.Letter;
            section.PageSetup.Orientation = Orientation.Landscape;

            #region Header

            // A two-column header table: the report title, report ID and device name on the left;
            // the generation time and the two download times on the right.
            Table table = section.Headers.Primary.AddTable();
            table.Rows.LeftIndent = Unit.FromPoint(HeaderTableLeftIndent);

            Column column = table.AddColumn(Unit.FromPoint(HeaderTableCol1Pos));
            column.Borders.Visible = HeaderTableBordersVisible;
            column.Format.Alignment = HeaderTableDefaultAlignment;

            column = table.AddColumn(Unit.FromPoint(HeaderTableCol2Pos));
            column.Borders.Visible = HeaderTableBordersVisible;
            column.Format.Alignment = HeaderTableDefaultAlignment;

            Row row = table.AddRow();
            row.Format.Font.Bold = HeaderFontBold;
            row.Cells[0].Format.Font.Size = HeaderCol1FontSize;
            // The model is read from the version's first number, so 2.1.x and 1.2.x get their own
            // titles.
            if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("2."))
            {
                // The title depends only on whether the software version string starts with "2."
                // or "1."; any other version gets the UNKNOWN title.
                row.Cells[0].AddParagraph("EVENT SUMMARY REPORT · ARM XR (RMU-2000)");
            }
            else if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
            {
                row.Cells[0].AddParagraph("EVENT SUMMARY REPORT · ARM (RMU-1000)");
            }
            else
            {
                row.Cells[0].AddParagraph("EVENT SUMMARY REPORT · ARM - UNKNOWN");
            }
            // The right-hand cell starts at HeaderCol2FontSize for the generation time.
            row.Cells[1].Format.Font.Size = HeaderCol2FontSize;
            row.Cells[1].AddParagraph("GENERATED · " + reportDate.ToString("yyyy-MM-dd HH:mm:ss"));

            row.Format.Font.Bold = HeaderFontBold;
            row.Cells[0].AddParagraph("Report ID · " + viewRptParams.ReportID);

            row.Format.Font.Bold = HeaderFontBold;
            // This assignment replaces HeaderCol2FontSize in the cell's format. That format
            // belongs to the whole cell, not to a single paragraph.
            row.Cells[1].Format.Font.Size = 8;
            // The Local line shows PCDownloadTime and the UTC line shows ArmDownloadTime. The same
            // two values give CustomerDiff in the configuration section.
            row.Cells[1].AddParagraph("Local Time " + viewRptParams.CfgMgr.PCDownloadTime.ToString("yyyy-MM-dd HH:mm:ss"));
            row.Cells[1].AddParagraph("UTC Time " + viewRptParams.CfgMgr.ArmDownloadTime.ToString("yyyy-MM-dd HH:mm:ss"));

            // The device name line is added only when a name is set, so the header has three or
            // four left-hand lines.
            if (viewRptParams.CfgMgr.DeviceName != null && viewRptParams.CfgMgr.DeviceName != "")
            {
                row.Format.Font.Bold = HeaderFontBold;
                row.Cells[0].AddParagraph("DEVICE NAME · " + viewRptParams.CfgMgr.DeviceName);
            }

			#endregion

			#region Footer

			// The footer table has six columns of equal width, each FooterTableColPos points, with
			// one item per cell.
			table = section.Footers.Primary.AddTable();
            table.Rows.LeftIndent = Unit.FromPoint(FooterTableLeftIndent);

            for (int i = 0; i < 6; i++)
            {
                column = table.AddColumn(Unit.FromPoint(FooterTableColPos));
                column.Borders.Visible = FooterTableBordersVisible;
                column.Format.Alignment = ParagraphAlignment.Center;
            }

            row = table.AddRow();
            row.Format.Font.Size = FooterFontSize;
            row.Cells[0].AddParagraph("Device Serial Number · " + viewRptParams.CfgMgr.DeviceSerialNumber);
            string VelralorCodeVersion;
            try
            {
                // The version text in the footer is fixed; it is not read from any file or
                // setting.
                VelralorCodeVersion = "3.0";
            }
            catch
            {
                VelralorCodeVersion = "VERSION NOT FOUND";
            }
            
            row.Cells[1].AddParagraph("RAC-1600 · Version " + VelralorCodeVersion);
            row.Cells[2].AddParagraph("COPYRIGHT " + reportDate.Year.ToString() + " Velralor, LLC");
            row.Cells[3].AddParagraph("Event Start · " + eventStartDate.ToString("yyyy-MM-dd HH:mm:ss"));
            row.Cells[4].AddParagraph("File Type · " + reportType);
            // The page fields are filled in during rendering, so each page shows its own number
            // and the total, for example "Page 2 of 3".
            paragraph = new Paragraph();
            paragraph.AddText("Page ");
            paragraph.AddPageField();
            paragraph.AddText(" of ");
            paragraph.AddNumPagesField();
            row.Cells[5].Add(paragraph);

            #endregion
        }
        /// <summary>
        /// Adds the unit information and unit configuration table. It also sets armSerialNumber and
        /// CustomerDiff, which the constructor and TimeDefinition read later, so it must run before
        /// both are needed.
        /// </summary>
        private void CreateConfigurationSettingsSection(ref Section section, ref Paragraph paragraph)
        {
            ARMCommonUtils.ConfigManager theConfigMgr = viewRptParams.CfgMgr;
            armSerialNumber = theConfigMgr.DeviceSerialNumber;
            try
            {
                // Both times are formatted to whole seconds and parsed back, so the difference
                // drops any fraction of a second. Example: ARM time 12:00:00 and PC time 07:00:00
                // give a CustomerDiff of +5 hours. If a parse fails, that side stays
                // DateTime.MinValue.
                string DTpc = theConfigMgr.PCDownloadTime.ToString("yyyy-MM-dd HH:mm:ss");
                string DT = theConfigMgr.ArmDownloadTime.ToString("yyyy-MM-dd HH:mm:ss");
                DateTime PCDownload = new();
                DateTime.TryParse(DTpc, out PCDownload);
                DateTime CustomerDownload = new();
                DateTime.TryParse(DT, out CustomerDownload);
                CustomerDiff = CustomerDownload.Subtract(PCDownload);
            }
            catch
            {
                // don't worry this is just to see the time differential between default and Customer Local time
            }

            // The table has six columns: a narrow edge column, four content columns, then another
            // narrow edge column. Only the edge columns take the outer left and right border
            // flags.
            Table table = section.AddTable();
            table.Style = ConfigTableStyle;
            table.Borders.Color = ConfigTableBordersColor;
            table.Borders.Width = ConfigTableBordersWidth;
            table.Borders.Left.Width = ConfigTableBordersLeftWidth;
            table.Borders.Right.Width = ConfigTableBordersRightWidth;
            table.Borders.Visible = ConfigTableInnerBordersVisible;
            table.Rows.LeftIndent = Unit.FromPoint(ConfigTableLeftIndent);

            Column column = table.AddColumn(Unit.FromPoint(ConfigTableColBorders));
            column.Borders.Left.Visible = ConfigTableOuterBordersVisible;

            for (int i = 0; i < 4; i++)
            {
                // An int passed to AddColumn converts to a Unit in points, the same as
                // Unit.FromPoint.
                column = table.AddColumn(ConfigTableColSize);
                column.Borders.Visible = ConfigTableInnerBordersVisible;
                column.Format.Alignment = ConfigTableDefaultAlignment;
            }

            column = table.AddColumn(Unit.FromPoint(ConfigTableColBorders));
            column.Borders.Right.Visible = ConfigTableOuterBordersVisible;

            #region Device Information

            Row row = new();
            row.Format.Alignment = ConfigTableDefaultAlignment;
            // HeadingFormat marks this as a heading row, which repeats at the top of each page
            // when the table breaks across pages.
            row = table.AddRow();
            row.HeadingFormat = ConfigTableHeadingFormat;
            row.Cells[0].Shading.Color = ConfigTableHeaderColor;
            row.Cells[row.Cells.Count - 1].Shading.Color = ConfigTableHeaderColor;
            // MergeRight = 4 joins cell 1 with the four cells to its right, so cells 1 through 5
            // form one heading that reaches the last column.
            row.Cells[1].MergeRight = 4;
            row.Cells[1].Format.Alignment = ConfigTableCol1Alignment;
            row.Cells[1].Format.Font.Bold = ColTableHeaderFontBold;
            row.Cells[1].Shading.Color = ConfigTableHeaderColor;
            paragraph.Format.Font.Color = ConfigTableTextColor;
            row.Cells[1].AddParagraph("UNIT INFORMATION");



            row = table.AddRow();
            row.Cells[1].AddParagraph("Device Name");

            row.Cells[2].AddParagraph(theConfigMgr.DeviceName);
            // The name keeps to its own cell; cells 3 and 4 hold the ARM version.
            row.Cells[2].MergeRight = 0;

            row.Cells[3].AddParagraph("ARM Version");
            // Only the major part of CodeVersion is shown.
            row.Cells[4].AddParagraph(theConfigMgr.CodeVersion.Major.ToString());

            row = table.AddRow();
            row.Cells[1].AddParagraph("Serial Number");
            row.Cells[2].AddParagraph(armSerialNumber);

            row.Cells[3].AddParagraph("Manufactured Date");
            row.Cells[4].AddParagraph(theConfigMgr.DeviceManufactureDate);

            row = table.AddRow();
            row.Cells[1].AddParagraph("Software Version");
            row.Cells[2].AddParagraph(theConfigMgr.DeviceSoftwareVersion);

            row.Cells[3].AddParagraph("Lifetime Compressions");
            // The lifetime count is joined directly to the unit text without formatting.
            row.Cells[4].AddParagraph(theConfigMgr.DeviceLifetimeCompressions  + " compressions");

            #endregion

            #region Unit Configuration

            row = table.AddRow();
            // The second heading row always sets HeadingFormat to true instead of using
            // ConfigTableHeadingFormat.
            row.HeadingFormat = true;
            row.Cells[0].Shading.Color = ConfigTableHeaderColor;
            row.Cells[row.Cells.Count - 1].Shading.Color = ConfigTableHeaderColor;
            row.Cells[1].MergeRight = 4;
            row.Cells[1].Format.Alignment = ConfigTableCol1Alignment;
            row.Cells[1].Format.Font.Bold = ColTableHeaderFontBold;
            row.Cells[1].Shading.Color = ConfigTableHeaderColor;
            paragraph.Format.Font.Color = ConfigTableTextColor;
            row.Cells[1].AddParagraph("UNIT CONFIGURATION");

            row = table.AddRow();
            row.Cells[1].AddParagraph("Compressions");
            row.Cells[2].AddParagraph(theConfigMgr.CompressionsRate.ToString() + " cpm");
            row.Cells[2].VerticalAlignment = RowVerticalAlignment;

            row.Cells[3].AddParagraph("Target Compression");
            // Versions starting "1." show a fixed target depth. Other versions derive the range
            // from the configured depth table.
            if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
            {
                //RMU-1000
                if (viewRptParams.MetricConvert)
                {
                    // Versions starting "1." show a fixed text in centimetres or inches, depending
                    // on MetricConvert.
                    row.Cells[4].AddParagraph("5.33 cm"); // 2.1 inches is max that can be set for RU-1000
                }
                else
                {
                    row.Cells[4].AddParagraph("2.1 in."); // 2.1 inches is max that can be set for RU-1000
                }
            }
            else
            {
                // RMU-2000 code
                if (viewRptParams.MetricConvert)
                {

                    // Other versions get a range built from APmilsToDepthmilsYvals by
                    // GetCompressionRange, in centimetres here and in inches in the branch below.
                    row.Cells[4].AddParagraph(GetCompressionRange(theConfigMgr.APmilsToDepthmilsYvals, true));
                }
                else
                {
                    row.Cells[4].AddParagraph(GetCompressionRange(theConfigMgr.APmilsToDepthmilsYvals, false));
                }
            }
                // Applies to whichever Target Compression text was added above.
                row.Cells[4].VerticalAlignment = RowVerticalAlignment;

            row = table.AddRow();
            row.Cells[1].AddParagraph("Compressions:Breaths");
            // ProtocolMode is shown exactly as stored, as the compressions to breaths ratio.
            row.Cells[2].AddParagraph(theConfigMgr.ProtocolMode);
            row.Cells[2].VerticalAlignment = RowVerticalAlignment;

            row.Cells[3].AddParagraph("Breath Duration");
            row.Cells[4].AddParagraph(theConfigMgr.ProtocolBreaths.ToString() + " seconds/breath");
            row.Cells[4].VerticalAlignment = RowVerticalAlignment;

            row = table.AddRow();
            row.Cells[1].AddParagraph("Breath Indications");
            row.Cells[2].AddParagraph(theConfigMgr.ContinuousBreathing.ToString() + " breaths/minute");
            row.Cells[2].VerticalAlignment = RowVerticalAlignment;

            // SetEdge from cell (0,0) across every column and row draws a single one-point black
            // box around the whole table, on top of the per-column border settings.
            table.SetEdge(0, 0, table.Columns.Count, table.Rows.Count, Edge.Box, BorderStyle.Single, 1, Colors.Black);

            #endregion
        }
        /// <summary>
        /// Adds a two-column table with a heading merged across both columns, then four label and
        /// value rows: start, end, event duration and warning count.
        /// </summary>
        private void CreateEventSummarySection(ref Section section, ref Paragraph paragraph)
        {
            section.PageSetup.Orientation = Orientation.Landscape;

            Table table = section.AddTable();
            table.Style = EventSummaryTableStyle;
            table.Borders.Color = EventSummaryTableBordersColor;
            table.Borders.Width = EventSummaryTableBordersWidth;
            table.Borders.Left.Width = EventSummaryTableBordersLeftWidth;
            table.Borders.Right.Width = EventSummaryTableBordersRightWidth;
            table.Borders.Visible = EventSummaryTableBordersVisible;
            table.Rows.LeftIndent = Unit.FromPoint(EventSummaryTableLeftIndent);

            Column column = table.AddColumn(Unit.FromPoint(EventSummaryTableColSize));
            column.Borders.Visible = EventSummaryTableBordersVisible;
            column.Format.Alignment = ConfigTableDefaultAlignment;

            column = table.AddColumn(Unit.FromPoint(EventSummaryTableColSize));
            column.Borders.Visible = EventSummaryTableBordersVisible;
            column.Format.Alignment = ConfigTableDefaultAlignment;

            Row row = table.AddRow();
            row.HeadingFormat = EventSummaryTableHeadingFormat;
            row.Format.Alignment = EventSummaryTableFormatAlignment;
            row.Format.Font.Bold = EventSummaryTableFontBold;
            row.Shading.Color = EventSummaryTableShadingColor;
            paragraph.Format.Font.Color = ConfigTableTextColor;
            row.Cells[0].AddParagraph("EVENT SUMMARY");
            row.Cells[0].MergeRight = table.Columns.Count - 1;
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = RowVerticalAlignment;
            List<string> colName;
            // The labels follow UseLocalTime, but the start and end values are eventStartDate and
            // eventEndDate as copied from the processor; TimeDefinition is not applied to them
            // here.
            if (viewRptParams.UseLocalTime)
            {
                colName = new List<string>() { "Start Date (Local)", "End Date (Local)", "Total Event Duration", "Warning(s)" };
            }
            else
            {
                colName = new List<string>() { "Start Date (UTC)", "End Date (UTC)", "Total Event Duration", "Warning(s)" };
            }

            // The duration comes from selectedEvent's own start and end times, not from the two
            // fields above. The warning count includes only errors with severity 1. This list must
            // match colName in length and order, because the loop pairs them by index.
            List<string> colValue = new List<string>()
            {
                eventStartDate.ToString("yyyy-MM-dd HH:mm:ss"),
                eventEndDate.ToString("yyyy-MM-dd HH:mm:ss"),
                CommonUtils.TimeSpanToLongString(selectedEvent.GetEndDateTime(true).Subtract(selectedEvent.GetStartDateTime(true))),
                selectedEvent.errors.FindAll(er => er.severity == 1).Count.ToString()
            };
            // Each label and value pair becomes one row: the label in cell 0 and the value in cell
            // 1.
            for (int cell = 0; cell < colName.Count; cell++)
            {
                Row r = table.AddRow();
                r.Cells[0].AddParagraph(colName[cell]);
                r.Cells[0].Format.Alignment = ConfigTableDefaultAlignment;
                r.Cells[1].AddParagraph(colValue[cell]);
                r.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
            }
        }
        /// <summary>
        /// Adds a two-column table of compression totals, pause statistics, an optional average
        /// depth and the average rate. Both columns use EventSummaryTableColSize as their width.
        /// </summary>
        private void CreateCompressionSummarySection(ref Section section, ref Paragraph paragraph)
        {
            Table table = section.AddTable();
            table.Style = CompressionSummaryTableStyle;
            table.Borders.Color = CompressionSummaryTableBordersColor;
            table.Borders.Width = CompressionSummaryTableBordersWidth;
            table.Borders.Left.Width = CompressionSummaryTableBordersLeftWidth;
            table.Borders.Right.Width = CompressionSummaryTableBordersRightWidth;
            table.Borders.Visible = CompressionSummaryTableBordersVisible;
            table.Rows.LeftIndent = Unit.FromPoint(CompressionSummaryTableLeftIndent);

            Column column = table.AddColumn(Unit.FromPoint(EventSummaryTableColSize));
            column.Borders.Visible = CompressionSummaryTableBordersVisible;
            column.Format.Alignment = CompressionSummaryTableFormatAlignment;

            column = table.AddColumn(Unit.FromPoint(EventSummaryTableColSize));
            column.Borders.Visible = CompressionSummaryTableBordersVisible;
            column.Format.Alignment = CompressionSummaryTableFormatAlignment;

            Row row = table.AddRow();
            row.HeadingFormat = CompressionSummaryTableHeadingFormat;
            row.Format.Alignment = CompressionSummaryTableFormatAlignment;
            row.Format.Font.Bold = CompressionSummaryTableFontBold;
            row.Shading.Color = CompressionSummaryTableShadingColor;

            paragraph.Format.Font.Color = ConfigTableTextColor;
            row.Cells[0].AddParagraph("COMPRESSION SUMMARY");
            // 2 - 1 gives 1, so the heading spans both columns.
            row.Cells[0].MergeRight = 2 - 1;
            row.Cells[0].Format.Font.Bold = CompressionSummaryTableFontBold;
            row.Cells[0].Format.Alignment = CompressionSummaryTableFormatAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Compressions");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(totalCompressionCount.ToString());
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;


            // Shares of active time. Example: with activeDuration 10:00 and totalTimePaused 2:30,
            // paused over active is 0.25, so the first value is 75 and the second is 25. The first
            // appears beside Time Compressing and the second beside Time Paused. boundPercent is
            // applied before rounding to a whole number.
            double pauseRatioPer = Math.Round(CommonUtils.boundPercent((1-(totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds)) * 100));
            double unpauseRatioPer = Math.Round(CommonUtils.boundPercent(totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds * 100));

            row = table.AddRow();
            row.Cells[0].AddParagraph("Time Compressing");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            // Time Compressing is activeDuration minus totalTimePaused, which is 00:07:30 in that
            // example. The hh specifier shows only the hours component, so any whole days in a
            // span do not appear.
            row.Cells[1].AddParagraph((activeDuration - totalTimePaused).ToString(@"hh\:mm\:ss") + " (" + pauseRatioPer.ToString() + "%)");
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Time Paused");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(totalTimePaused.ToString(@"hh\:mm\:ss")+ " (" + unpauseRatioPer.ToString() + "%)");
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Total Active Time");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(activeDuration.ToString(@"hh\:mm\:ss"));
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Longest Pause");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(longestPause.ToString(@"hh\:mm\:ss"));
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Pauses > 10 seconds");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(tenSecondPauseCount.ToString());
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

            row = table.AddRow();
            row.Cells[0].AddParagraph("Pauses > 20 seconds");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(twentySecondPauseCount.ToString());
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;


            // The depth row appears only when compressionDepth exceeds 0.1. The value shown is
            // averageCompressionDepth in "#.#" form, so 1.96 prints "2" and 0.45 prints ".5" with
            // no leading zero.
            if (compressionDepth - 0.1 > 0)
            {
                row = table.AddRow();
                row.Cells[0].AddParagraph("Avg Compression Depth");
                row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
                if (viewRptParams.MetricConvert)
                {
                    row.Cells[1].AddParagraph(CommonUtils.InchesToCentimeters(averageCompressionDepth).ToString("#.#") + " cm.");
                }
                else
                {
                    row.Cells[1].AddParagraph(averageCompressionDepth.ToString("#.#") + " in.");
                }
                row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            }

            // Minutes spent compressing. Example: 600 s active with 150 s paused gives 7.5
            // minutes, and 750 compressions over that time give 100 cpm. When no compressing time
            // remains, the rate stays 0 and no division happens.
            double totalTimeMinutesFromSeconds = (activeDuration.TotalSeconds - totalTimePaused.TotalSeconds) / 60;
            double avgCompRate = 0;
            if (totalTimeMinutesFromSeconds>0)
            { avgCompRate = Math.Round(totalCompressionCount / totalTimeMinutesFromSeconds, 0); }

            row = table.AddRow();
            row.Cells[0].AddParagraph("Avg Compression Rate");
            row.Cells[0].Format.Alignment = CompressionSummaryTableDefaultAlignment;
            row.Cells[1].AddParagraph(avgCompRate.ToString() + " cpm");
            row.Cells[1].Format.Alignment = CompressionSummaryTableDefaultAlignment;

        }
        /// <summary>
        /// Adds a table of two 300-point columns: the compression fraction pie image on the left
        /// and the legend image on the right, then a row with the fraction value. Sizes, indent and
        /// heading shading are fixed here rather than taken from the properties.
        /// </summary>
        private void CreateCompressionPieChartsSection(ref Section section, ref Paragraph paragraph)
        {
            Table table = section.AddTable();
            table.Style = "TableSmall";
            table.Borders.Color = ConfigTableBordersColor;
            table.Borders.Width = ConfigTableBordersWidth;
            table.Borders.Left.Width = 0.5;
            table.Borders.Right.Width = 0.5;
            table.Borders.Visible = false;
            table.Rows.LeftIndent = Unit.FromPoint(25);

            Column column = table.AddColumn(Unit.FromPoint(300));
            column.Borders.Visible = false;
            column.Format.Alignment = ConfigTableDefaultAlignment;

            column = table.AddColumn(Unit.FromPoint(300));
            column.Borders.Visible = false;
            column.Format.Alignment = ParagraphAlignment.Center;

            Row row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Format.Font.Bold = true;
            row.Shading.Color = Colors.LightGray;
            row.Format.Font.Size = 12; // set ratio font size here

            row.Cells[0].AddParagraph("COMPRESSION RATIO");
            row.Cells[0].Format.Font.Bold = true;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = RowVerticalAlignment;

            row.Cells[1].AddParagraph("LEGEND");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            row.Cells[1].VerticalAlignment = RowVerticalAlignment;

            row = table.AddRow();
            // Each image is added inside its own empty catch. If adding one throws, that cell
            // stays empty and the rest of the table is still built.
            try
            {
                Image image = row.Cells[0].AddParagraph().AddImage(compressionFractionPieChart);
                image.LockAspectRatio = true;
                image.Width = Unit.FromPoint(250);
                row.Cells[0].Format.Alignment = ParagraphAlignment.Center;
            }
            catch { }


            // The three empty paragraphs push the legend image down within its cell.
            row.Cells[1].AddParagraph();
            row.Cells[1].AddParagraph();
            row.Cells[1].AddParagraph();
            try
            {
                Image image = row.Cells[1].AddParagraph().AddImage(compressionLegend);
                image.LockAspectRatio = true;
                image.Width = Unit.FromPoint(250);
                row.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            }
            catch { }
            row = table.AddRow();
            // compressionFraction is printed with its default ToString formatting, separated from
            // the label by a tab.
            row.Cells[0].AddParagraph("Chest Compression Fraction\t" + compressionFraction.ToString() + "%");
            row.Cells[0].Format.Font.Bold = ColTableHeaderFontBold;
            row.Cells[0].Format.Alignment = ParagraphAlignment.Center;

            // The paragraph with a line break after the table separates it from the graph section
            // that follows.
            paragraph = section.AddParagraph();
            paragraph.AddLineBreak();
        }
        /// <summary>
        /// Adds a three-column title table whose middle cell holds the title and date, then a
        /// one-column table with three rows for each timeline image.
        /// </summary>
        private void CreateCompressionGraphSection(ref Section section, ref Paragraph paragraph, List<string> imageFileNames)
        {
            Table table = section.AddTable();
            table.Style = "TableSmall";
            table.Borders.Color = CompressionGraphTableBordersColor;
            table.Borders.Width = CompressionGraphTableBordersWidth;
            table.Borders.Left.Width = CompressionSummaryTableBordersLeftWidth;
            table.Borders.Right.Width = CompressionGraphTableBordersRightWidth;
            table.Borders.Visible = CompressionGraphTableBordersVisible;
            // Both tables use HeaderTableLeftIndent, which lines them up with the page header.
            table.Rows.LeftIndent = Unit.FromPoint(HeaderTableLeftIndent);

            Column column = table.AddColumn(Unit.FromPoint(EventInfoTableCol1Size));
            Column column2 = table.AddColumn(Unit.FromPoint(EventInfoTableCol2Size));
            Column column3 = table.AddColumn(Unit.FromPoint(EventInfoTableCol3Size));

            column.Borders.Visible = CompressionGraphTableBordersVisible;
            column.Format.Alignment = CompressionGraphTableDefaultAlignment;

            column2.Borders.Visible = CompressionGraphTableBordersVisible;
            column2.Format.Alignment = CompressionGraphTableDefaultAlignment;

            column3.Borders.Visible = CompressionGraphTableBordersVisible;
            column3.Format.Alignment = CompressionGraphTableDefaultAlignment;


            Row row = table.AddRow();
            row.HeadingFormat = CompressionGraphTableHeadingFormat;
            row.Format.Alignment = CompressionGraphTableFormatAlignment;
            row.Format.Font.Bold = CompressionGraphTableFontBold;
            row.Shading.Color = CompressionGraphTableShadingColor;
            row.Format.Font.Size = SmallTableFontSize;
            // If the start and end fall on the same short date, only one date is shown; otherwise
            // the result is "start - end". Both use the current culture's short date format.
            string combinedDates = eventStartDate.ToShortDateString() + " - " + eventEndDate.ToShortDateString();
            if (eventStartDate.ToShortDateString() == eventEndDate.ToShortDateString())
            {
                combinedDates = eventStartDate.ToShortDateString();
            }
            paragraph.Format.Font.Color = ConfigTableTextColor;
            row.Cells[1].AddParagraph("COMPRESSION GRAPH - " + combinedDates);
            row.Cells[1].Format.Font.Bold = CompressionGraphTableFontBold;
            row.Cells[1].Format.Alignment = CompressionGraphTableFormatAlignment;
            row.Cells[1].VerticalAlignment = RowVerticalAlignment;

            table = section.AddTable();
            table.Style = "TableSmall";
            table.Borders.Color = CompressionGraphTableBordersColor;
            table.Borders.Width = CompressionGraphTableBordersWidth;
            table.Borders.Left.Width = CompressionSummaryTableBordersLeftWidth;
            table.Borders.Right.Width = CompressionGraphTableBordersRightWidth;
            table.Borders.Visible = CompressionGraphTableBordersVisible;
            table.Rows.LeftIndent = Unit.FromPoint(HeaderTableLeftIndent);

            // One 730-point column holds every graph and legend image at full width.
            column = table.AddColumn(730);
            column.Borders.Visible = CompressionGraphTableBordersVisible;
            column.Format.Alignment = CompressionGraphTableDefaultAlignment;

            // Each image adds an empty spacer row, a row with the graph followed by the legend
            // caption, and a row with the event timeline legend image. So N images give 3N rows,
            // and the legend image repeats after every graph.
            for (int i = 0; i < imageFileNames.Count; i++)
            {
                row = table.AddRow();
                row.Format.Alignment = CompressionGraphTableFormatAlignment;
                row.Cells[0].Format.Font.Bold = CompressionGraphTableFontBold;

                Row rowImage = table.AddRow();
                rowImage.Format.Alignment = CompressionGraphTableFormatAlignment;
                rowImage[0].AddParagraph().AddImage(imageFileNames[i]);

                rowImage[0].AddParagraph("COMPRESSION GRAPH LEGEND");

                Row rowLegend = table.AddRow();
                rowLegend.Format.Alignment = CompressionGraphTableFormatAlignment;
                rowLegend[0].AddParagraph().AddImage(eventTimelineLegend);
            }
        }
        /// <summary>
        /// Adds a section holding the event log table. The tags are filtered first. Each entry then
        /// becomes a timestamped row, a pair of battery rows, or text written into the last row
        /// added, with grey date rows in between. A closing pair of battery rows follows the loop.
        /// </summary>
        private void CreateEventInformationSection(ref MigraDoc.DocumentObjectModel.Document document, ref Section section)
        {
            Console.Write(selectedEvent.errors);
            // The new section also replaces the caller's section through the ref.
            section = document.AddSection();

            Table table = section.AddTable();
            table.Style = EventInfoTableStyle;
            table.Borders.Color = EventInfoTableBordersColor;
            table.Borders.Width = EventInfoTableBordersWidth;
            table.Borders.Left.Width = EventInfoTableBordersLeftWidth;
            table.Borders.Right.Width = EventInfoTableBordersRightWidth;
            table.Borders.Visible = EventInfoTableBordersVisible;
            table.Rows.LeftIndent = Unit.FromPoint(EventInfoTableLeftIndent);

            Column column;

            column = table.AddColumn(Unit.FromPoint(EventInfoTableCol1Size));
            column.Borders.Visible = EventInfoTableBordersVisible;
            column.Format.Alignment = EventInfoTableDefaultAlignment;

            column = table.AddColumn(EventInfoTableCol2Size);
            column.Borders.Visible = EventInfoTableBordersVisible;
            column.Format.Alignment = EventInfoTableDefaultAlignment;

            column = table.AddColumn(Unit.FromPoint(EventInfoTableCol3Size));
            column.Borders.Visible = EventInfoTableBordersVisible;
            column.Format.Alignment = EventInfoTableDefaultAlignment;

            Row row = table.AddRow();
            row.HeadingFormat = true;
            // The top heading row uses a fixed RGB shading instead of a configured colour.
            row.Shading.Color = Color.FromRgb(186,198,217);
            row.Format.Alignment = ParagraphAlignment.Center;
            row.Cells[0].VerticalAlignment = RowVerticalAlignment;
            row.Cells[0].Format.Font.Bold = ColTableHeaderFontBold;
            row.Cells[0].AddParagraph("EVENT INFORMATION");
            // The heading merges across all three columns.
            row.Cells[0].MergeRight = table.Columns.Count - 1;

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Format.Alignment = EventInfoTableDefaultAlignment;
            row.Format.Font.Bold = EventInfoTableFontBold;
            row.Shading.Color = ConfigTableHeaderColor;

            // The translation table is read from a fixed path for every report. This call is
            // outside the constructor's try, so a missing or unreadable file throws out of the
            // constructor and no PDF is saved.
            // Same case as the settings folder: Mono keeps c:\ACC\Config and C:\acc\config apart.
            string xlateJson = File.ReadAllText(@"c:\ACC\Config\ReportXlate.json");
            // The dictionary maps each entry's dataType to its display text. When LookupString
            // returns null, the fallback text below is used.
            ARMReporting.Helpers.ARMReportDictionary dictTran = new();
            dictTran.LoadInformation(xlateJson);


            if (viewRptParams.UseLocalTime)
            {
                row.Cells[0].AddParagraph("TIME (LOCAL)");
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].Format.Alignment = EventInfoTableDefaultAlignment;
                row.Cells[0].VerticalAlignment = RowVerticalAlignment;
            }
            else
            {
                row.Cells[0].AddParagraph("TIME (UTC)");
                row.Cells[0].Format.Font.Bold = true;
                row.Cells[0].Format.Alignment = EventInfoTableDefaultAlignment;
                row.Cells[0].VerticalAlignment = RowVerticalAlignment;
            }
            row.Cells[1].AddParagraph("DEVICE EVENT");
            row.Cells[1].Format.Font.Bold = true;
            row.Cells[1].Format.Alignment = EventInfoTableDefaultAlignment;
            row.Cells[1].VerticalAlignment = RowVerticalAlignment;

            row.Cells[2].AddParagraph("EVENT DATA");
            row.Cells[2].Format.Font.Bold = true;
            row.Cells[2].Format.Alignment = EventInfoTableDefaultAlignment;
            row.Cells[2].VerticalAlignment = RowVerticalAlignment;

            // Load all of the defined tags
            List<DataTag> defTags = selectedEvent.GetTagList();
            // Only tags whose dataName matches one of the cases below are kept; every other
            // dataName is dropped.
            List<DataTag> useTags = new();
            foreach (DataTag nTag in defTags)
            {
                switch (nTag.dataName)
                {
                    case "PAUSE_BUTTON":
                    case "PERSISTENT":
                    case "RUN_PROTOCOL":
                    case "POWER_BUTTON":
                    case "RUN_CONTINUOUS":
                    case "BATTERY_CHARGE":
                    case "UNIT_SHUT_DOWN":
                    case "BATTERY_UNPLUGGED":
                    case "ADJUST_DOWN_BUTTON":
                    case "BATTERY_PLUGGED_IN":
                    case "MUTE_BUTTON":
                    case "ADJUST_UP_BUTTON":
                    case "HIBERNATION":
                    case "STARTUP":
                    case "BATTID":
                    case "ERROR":
                        useTags.Add(nTag);
                        break;
                    default:
                        break;
                }
            }


            // Loop state: currRow drives the alternating shading, batt holds the last battery ID
            // shown, batlvl keeps at most the two latest charge readings, and lastStartup holds
            // the shown time of the last timestamped entry.
            int currRow = 0;
            string batt = "";
            List<string> batlvl = new();
            DateTime lastStartup = DateTime.MinValue;
            string devEvent = "";
            string evtData = "";
            // Each entry has a dataType, used for lookup and branching, and a data string that is
            // either a timestamp or a value such as a battery ID or a charge.
            foreach (TagHeaders tagEntry in selectedEvent.TagList2StringList(useTags))
            {
                DateTime time = default;
                try
                {
                    // When parsing fails, TryParse leaves time at DateTime.MinValue; the check
                    // below uses this to recognise entries without a timestamp.
                    DateTime.TryParse(tagEntry.data, out time);
                }
                catch
                {
                    
                }

                // A grey date row is added before the first timestamped entry, and again whenever
                // the shown date differs from that of the last timestamped entry. lastStartup holds
                // that shown time and is updated only in the timestamped branch.
                if (time != DateTime.MinValue && TimeDefinition(time).Date != lastStartup.Date)
                {
                    row = table.AddRow();
                    row.Cells[0].AddParagraph(TimeDefinition(time).ToString("yyyy/MM/dd"));
                    row.Cells[0].MergeRight = table.Columns.Count - 1;
                    row.Shading.Color = Color.FromRgb(225, 225, 225);

                }
                // The lookup key is the entry's dataType string.
                ARMReporting.Helpers.AppString appstr = dictTran.LookupString(tagEntry.dataType);
                if(appstr == null)
                {
                    appstr = new ARMReporting.Helpers.AppString();
                    appstr.Name = "Message Tag not defined - ";
                    appstr.EnglishString = "Message Tag not defined. Update ARM EventView if available. Contact Service if problem persists.";
                    appstr.Translation = "Message Tag not defined. Update ARM EventView if available. Contact Service if problem persists.";
                }
                evtData = "";
                devEvent = appstr.EnglishString;
                // Example: "Battery low - 15%" becomes the device event "Battery low" with event
                // data "15%". Text without " - ", or text that starts with it, stays whole in the
                // device event column.
                int evtDash = devEvent.IndexOf(" - ");
                if (evtDash>0)
                {
                    evtData = devEvent.Substring(evtDash + 3);
                    devEvent = devEvent.Substring(0, evtDash);
                }
                // DateTime.Parse of this string gives DateTime.MinValue, which is what TryParse
                // leaves when tagEntry.data is not a date. Such entries have no timestamp of their own:
                // they are a battery ID, a battery charge, or text added to the row added last.
                if (time.Equals(DateTime.Parse("0001/1/01 00:00:00")))
                {
                    // Battery IDs and charges never produce a row of their own here. They only
                    // update batt and batlvl or add battery row pairs.
                    if (tagEntry.dataType == "BATTID")
                    {
                        // Battery IDs are left-padded to five digits, so "42" becomes "00042". For
                        // software versions starting "1.", the value is shown in hexadecimal
                        // instead, so "42" becomes "2A". Convert.ToInt32 throws on non-numeric
                        // data, and that exception is not caught here.
                        string dataAnsi = String.Format("{0}", tagEntry.data.PadLeft(5, '0'));
                        if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                        {
                            dataAnsi = Convert.ToInt32(tagEntry.data).ToString("X");
                        }
                        
                        // A battery ID is shown only when it differs from the last one shown and
                        // its data is not "0". Both values go through the same formatting, so an
                        // ID reported with and without leading zeros counts as one battery.
                        if (dataAnsi != batt && tagEntry.data != "0")
                        {
                            // After a battery change, four rows are added: the old ID with
                            // batlvl[0] and the new ID with batlvl[1], which are the older and
                            // newer of the two kept charges. This branch depends on two charge
                            // readings having been kept.
                            if (batt != "")
                            {
                                try
                                {
                                    row = table.AddRow();
                                    
                                    if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                                    {
                                        // The if and else choose only the label; the else covers
                                        // just the single AddParagraph that follows it.
                                        row.Cells[1].AddParagraph("Battery Identifier");
                                    }
                                    else

                                    row.Cells[1].AddParagraph("Battery Serial Number");
                                    row.Cells[1].Format.Alignment = EventInfoTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(batt);
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

                                        row = table.AddRow();
                                    row.Cells[1].AddParagraph("Battery Charge");
                                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(batlvl[0] + "%");
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

                                    row = table.AddRow();
                                    if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                                    {
                                        row.Cells[1].AddParagraph("Battery Identifier");
                                    }
                                    else

                                    row.Cells[1].AddParagraph("Battery Serial Number");
                                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(dataAnsi);
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

                                    row = table.AddRow();
                                    row.Cells[1].AddParagraph("Battery Charge");
                                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(batlvl[1] + "%");
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

                                    // batt takes the new ID only after all four rows have been
                                    // added.
                                    batt = dataAnsi;

                                }
                                catch { }

                            }
                            else
                            {
                                // For the first ID, rows are added only once a charge has been
                                // read, and that ID is paired with the latest charge. With no
                                // charge yet, batt stays empty and the ID is considered again when
                                // it next appears.
                                if (batlvl.Count > 0)
                                {
                                    row = table.AddRow();
                                    if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                                    {
                                        row.Cells[1].AddParagraph("Battery Identifier");
                                    }
                                    else

                                    row.Cells[1].AddParagraph("Battery Serial Number");
                                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(dataAnsi);
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

                                    row = table.AddRow();
                                    row.Cells[1].AddParagraph("Battery Charge");
                                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                                    row.VerticalAlignment = RowVerticalAlignment;
                                    row.Cells[2].AddParagraph(batlvl[batlvl.Count - 1] + "%");
                                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;
                                    batt = dataAnsi;

                                }
                            }


                        }

                    }
                    else if (tagEntry.dataType == "BATTERY_CHARGE")
                    {
                        // batlvl keeps only the last two readings: after 80, 75 and 70 it holds 75
                        // and 70.
                        batlvl.Add(tagEntry.data);
                        if (batlvl.Count > 2)
                            batlvl.RemoveAt(0);
                    }
                    else
                    {
                        // Any other entry without a timestamp writes into the row added last. That
                        // is the column-heading row if no entry row exists yet.
                        row.Cells[1].AddParagraph(devEvent);
                        row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                        row.VerticalAlignment = RowVerticalAlignment;
                        row.Cells[2].AddParagraph(evtData);
                        row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;
                        // The match on "WARN" is case-sensitive, and a match gives all three cells
                        // the Warning style.
                        if(devEvent.Contains("WARN"))
                        {
                            row.Cells[0].Style = "Warning";
                            row.Cells[1].Style = "Warning";
                            row.Cells[2].Style = "Warning";
                        }
                        // Rows alternate between WhiteSmoke on even counts and White on odd
                        // counts. Grey date rows and battery rows do not advance currRow.
                        if (currRow % 2 == 0) row.Shading.Color = Colors.WhiteSmoke;
                        else row.Shading.Color = Colors.White;
                        currRow++;
                    }
                }
                else
                {
                    // Storing the shown time here lets the next timestamped entry compare its date
                    // against this one.
                    lastStartup = TimeDefinition(time);
                    row = table.AddRow();
                    // The cell shows only the time of day; the grey row above it carries the date.
                    row.Cells[0].AddParagraph(TimeDefinition(time).ToString("HH:mm:ss"));
                    row.Cells[0].Format.Alignment = ConfigTableDefaultAlignment;
                    row.Cells[1].AddParagraph(devEvent);
                    row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                    row.VerticalAlignment = RowVerticalAlignment;
                    row.Cells[2].AddParagraph(evtData);
                    row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;
                    if (devEvent.Contains("WARN"))
                    {
                        row.Cells[0].Style = "Warning";
                        row.Cells[1].Style = "Warning";
                        row.Cells[2].Style = "Warning";
                    }
                    if (currRow % 2 == 0) row.Shading.Color = Colors.WhiteSmoke;
                    else row.Shading.Color = Colors.White;
                    currRow++;
                }
            }
            // After the loop, the last BATTID and last BATTERY_CHARGE entries in the whole list
            // are shown once more as a closing pair, whether or not the loop already showed that
            // battery. The tag list is converted again for each of the two lookups.
            TagHeaders batResult = selectedEvent.TagList2StringList(useTags).FindLast(a => a.dataType == "BATTID");
            TagHeaders batLevel = selectedEvent.TagList2StringList(useTags).FindLast(a => a.dataType == "BATTERY_CHARGE");
            if (batResult != null && batLevel != null)
            {

                row = table.AddRow();
                if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                {
                            row.Cells[1].AddParagraph("Battery Identifier");
                }
                else

                    row.Cells[1].AddParagraph("Battery Serial Number");
                row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                row.VerticalAlignment = RowVerticalAlignment;
                if (viewRptParams.CfgMgr.DeviceSoftwareVersion.StartsWith("1."))
                {
                    // Versions starting "1." get the same hexadecimal display as in the loop,
                    // and the value must parse as an integer.
                    row.Cells[2].AddParagraph(Convert.ToInt32(batResult.data).ToString("X"));
                }
                else
                    row.Cells[2].AddParagraph(batResult.data.PadLeft(5, '0'));
                row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;
                row = table.AddRow();
                row.Cells[1].AddParagraph("Battery Charge");
                row.Cells[1].Format.Alignment = ConfigTableDefaultAlignment;
                row.VerticalAlignment = RowVerticalAlignment;
                // The charge is printed as its raw data with a percent sign.
                row.Cells[2].AddParagraph(batLevel.data + "%");
                row.Cells[2].Format.Alignment = ConfigTableDefaultAlignment;

            }
        }

        /// <summary>
        /// Returns the time unchanged when UTC is shown. For local display it subtracts
        /// CustomerDiff: with +5 hours, 14:30:00 becomes 09:30:00, and a shift across midnight also
        /// changes the date used for the grey date rows.
        /// </summary>
        private DateTime TimeDefinition(DateTime dateTime)
        {
            if (!viewRptParams.UseLocalTime)
            {
                return dateTime;
            }
            else
            {
                return dateTime.Subtract(CustomerDiff);
            }
        }

        /// <summary>
        /// Sets DocStyle's font, then adds four styles based on it. The tables refer to
        /// "TableSmall" and "Warning" by name, so this must run before rendering. It works on the
        /// document field, so CreateDocument must have set that field first.
        /// </summary>
        private void DefineStyles()
        {
            document.Styles[DocStyle].Font.Name = DocFontName;
            Style style = document.Styles.AddStyle("Table", DocStyle);
            style.Font.Name = TableFontName;
            style.Font.Size = TableFontSize;

            style = document.Styles.AddStyle("TableSmall", DocStyle);
            style.Font.Name = SmallTableFontName;
            style.Font.Size = SmallTableFontSize;

            style = document.Styles.AddStyle("Warning", DocStyle);
            style.Font.Name = WarningFontName;
            style.Font.Size = WarningFontSize;
            style.Font.Bold = WarningBold;

            style = document.Styles.AddStyle("Reference", DocStyle);
            // The string values convert to Unit, so they must carry a valid unit such as "6pt".
            style.ParagraphFormat.SpaceBefore = RefSpaceBefore;
            style.ParagraphFormat.SpaceAfter = RefSpaceAfter;
        }
        /// <summary>
        /// Treats the values as thousandths of an inch, using the first element as the low end and
        /// the largest element as the high end. {1500, 1800, 2100} gives "1.5-2.1 in.". The "#.#"
        /// format drops a leading zero, so 500 prints ".5", and an empty array throws at values[0].
        /// </summary>
        private string GetCompressionRange(short[] values, bool metric)
        {
            double minDepth = (double)values[0] / 1000;
            double maxDepth = (double)values.Max() / 1000;
            string uString = " in.";
            if (metric)
            {
                // In metric mode both ends are converted with InchesToCentimeters before
                // formatting, and the unit text changes to " cm.".
                minDepth = CommonUtils.InchesToCentimeters(minDepth);
                maxDepth = CommonUtils.InchesToCentimeters(maxDepth);
                uString = " cm.";
            }
            return minDepth.ToString("#.#") + "-" + maxDepth.ToString("#.#") + uString;

        }
    }
}
