/*
 * Builds the charts and legend images for one event's report and keeps the figures they share:
 * time settings, compression and pause totals, colours and the finished chart strings. Charts are
 * built as OxyPlot models, rendered to PNG and handed back as "base64:"-prefixed strings, the form
 * the report layout reads in place of a file name. The pie-chart methods read
 * CompressionOverViewData, totalTimePaused and activeDuration straight from the fields, so these
 * must be filled before those methods run. Every time shown in a chart passes through
 * TimeDefinition. Subclasses supply PlotAndAnalyzeCompressions.
 */
using System;
using System.Collections.Generic;
using ARMCommonUtils;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

using OxyPlot.Annotations;

using System.Linq;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Drawing;
using LineStyle = OxyPlot.LineStyle;

namespace ArmReporting.Helpers.DataProcessors
{
    public abstract class ArmDataReportProcessor
    {
        //Used for customer event time adjustment
        public TimeSpan customerDiff;
        /// <summary>
        /// When true, TimeDefinition subtracts customerDiff from every time it is given; when
        /// false, times pass through unchanged.
        /// </summary>
        public bool localTime;
        /// <summary>
        /// Read by TickFormatter to choose centimetre or inch labels, so it must be set before a
        /// plot from InitializeSingleCompressionPlot is rendered.
        /// </summary>
        public ReportManager rptManager;
        public double startPos;
        protected DateTime eventStartDate;
        protected DateTime eventEndDate;
        public int totalCompressionCount;
        public int protocolCompressionCount;
        public int tenSecondPauseCount;
        public int twentySecondPauseCount;
        public TimeSpan totalTimePaused;
        public TimeSpan activeDuration;
        public TimeSpan longestPause;
        /// <summary>
        /// Overwritten by GenerateCompressionRatioPieChart with the rounded percentage of
        /// activeDuration that was not paused.
        /// </summary>
        public double compressionFraction;
        public double compressionDepth;
        public double averageCompressionDepth;


        public OxyColor colorProtocol = OxyColor.FromRgb(0, 0, 139);
        public OxyColor colorContinuous = OxyColor.FromRgb(255, 166, 58);
        public OxyColor colorPaused = OxyColors.DimGray;
        public OxyColor colorNonProtocolPauses = OxyColor.FromRgb(215, 215, 215);
        public OxyColor colorAllPauses = OxyColor.FromRgb(150, 150, 150);
        public OxyColor colorStartCompression = OxyColors.Green;
        public OxyColor colorEndCompression = OxyColors.Red;
        public OxyColor colorCompressions = OxyColors.SteelBlue;
        /// <summary>
        /// GenerateCompressionOverviewPieChart leaves out any overview entry whose duration equals
        /// this value exactly, in milliseconds.
        /// </summary>
        public double msFor1Compression = 594;

        public DataCollection selectedEvent = new DataCollection();
        public string eventTimelineLegend = "";
        public string piTimeChartLegend = "";
        public string piCompressionFractionsLegend = "";
        public string compressionLegend = "";
        /// <summary>
        /// Pairs of a label and a duration in milliseconds. The ratio chart adds up "PROTOCOL" and
        /// "CONTINUOUS" entries and counts a null label as continuous. The overview chart draws
        /// "PROTOCOL", "CONTINUOUS" and "PAUSE" entries as slices in list order.
        /// </summary>
        protected List<Tuple<string, double>> CompressionOverViewData = new List<Tuple<string, double>>();
        public List<string> compressionTimeLineGraphs = new List<string>();
        public string compressionFractionPieChart = "";
        public string compressionOverViewPieChart = "";
        public List<double> compressionDepths = new List<double>();

        /// <summary>
        /// Gives the stored start in display time, so with localTime set it is shifted by
        /// customerDiff.
        /// </summary>
        public DateTime EventStartDate
        {
            get { return TimeDefinition(eventStartDate); }
        }

        public DateTime EventEndDate
        {
            get { return TimeDefinition(eventEndDate); }
        }

        public ArmDataReportProcessor()
        {
        }

        /// <summary>
        /// The two legend images are loaded from embedded resources here. Each becomes an empty
        /// string if its resource cannot be read.
        /// </summary>
        public ArmDataReportProcessor(DataCollection _selectedEvent, bool _localTime, TimeSpan _customerDiff, ReportManager _reportManager)
        {
            this.localTime = _localTime;
            this.customerDiff = _customerDiff;
            this.selectedEvent = _selectedEvent;
            this.compressionLegend = GenerateGraphAddress("PieChartLegend");
            this.eventTimelineLegend = GenerateGraphAddress("ReportEventTimelineLegend");
            this.rptManager = _reportManager;
        }

        /// <summary>
        /// Converts a stored time to display time. With localTime true and customerDiff of 5 hours,
        /// 14:00 becomes 09:00.
        /// </summary>
        public DateTime TimeDefinition(DateTime dateTime)
        {
            if (!localTime)
            {
                return dateTime;
            }
            else
            {
                return dateTime.Subtract(customerDiff);
            }
        }

        /// <summary>
        /// Builds the axes for one compression window and marks device events on it with vertical
        /// lines. The window bounds are compared with TimeDefinition output, so callers pass them
        /// in display time. The returned model holds axes and annotations only; callers add the
        /// data series.
        /// </summary>
        public PlotModel InitializeSingleCompressionPlot(DateTime _minValueX, DateTime _maxValueX, double _minValueY, double _maxValueY,
            DataCollection selectedEvent)
        {
            List<DataTag> time_markers = new List<DataTag>();
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("STARTUP"));
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("POWER_BUTTON"));
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("BATTERY_PLUGGED_IN"));
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("BATTERY_UNPLUGGED"));
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("UNIT_SHUT_DOWN"));
            time_markers.AddRange(selectedEvent.FindAllDataTagsByName("PAUSE_BUTTON"));

            // Sorting by time makes the start, stop and pause lists below come out in time order.
            time_markers = time_markers.OrderBy(d => d.GetDateTimeValue()).ToList();

            List<DataTag> stops = new List<DataTag>();
            List<DataTag> starts = new List<DataTag>();

            //collect time markers that span the entire event
            for (int x = 0; x < time_markers.Count; x++)
            {
                // Names are matched with Contains, not equality. STARTUP and BATTERY_PLUGGED_IN
                // tags go to starts, BATTERY_UNPLUGGED and UNIT_SHUT_DOWN tags go to stops, and
                // POWER_BUTTON or PAUSE_BUTTON tags go to neither list. Tags placed in starts or
                // stops also stay in time_markers.
                var s = time_markers[x].dataName;
                if (s.Contains("STARTUP") || s.Contains("BATTERY_PLUGGED_IN"))
                {
                    starts.Add(time_markers[x]);
                }
                if (s.Contains("BATTERY_UNPLUGGED") || s.Contains("UNIT_SHUT_DOWN"))
                {
                    stops.Add(time_markers[x]);
                }
            }
            DateTime minValueX = _minValueX;
            DateTime maxValueX = _maxValueX;
            Axis axis;
            //Define the plot model to draw compressions
            var plotModel = new PlotModel();

            //define the range for Time Axis
            double minimumTime = DateTimeAxis.ToDouble(minValueX);
            double maximumTime = DateTimeAxis.ToDouble(maxValueX);
            //define range for depth axis
            double minimumDepth = _minValueY;
            double maximumDepth = _maxValueY;

            // The time axis is fixed to the window given, with labels rotated so they do not
            // overlap.
            axis = new DateTimeAxis
            {
                MajorGridlineStyle = LineStyle.Solid,
                Position = AxisPosition.Bottom,
                Angle = -70,
                Minimum = minimumTime,
                Maximum = maximumTime,
                StringFormat = "HH:mm:ss"
            };
            plotModel.Axes.Add(axis);
            //define depth axis on left
            axis = new LinearAxis
            {
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dash,
                Position = AxisPosition.Left,
                TickStyle = TickStyle.Crossing,
                MajorStep = 2,
                StartPosition = 1,
                EndPosition = 0,
                Minimum = minimumDepth,
                Maximum = maximumDepth,
                LabelFormatter = TickFormatter
            };
            // The depth axis set above has StartPosition 1 and EndPosition 0, so it runs inverted:
            // its minimum is at the top and greater depths are drawn lower. Ticks fall every 2
            // units and are labelled through TickFormatter.
            plotModel.Axes.Add(axis);

            //double range
            var depthLine = new LineSeries { LineStyle = LineStyle.LongDashDotDot };
            depthLine.Points.Add(new DataPoint(DateTimeAxis.ToDouble(minValueX), 2.1));
            depthLine.Points.Add(new DataPoint(DateTimeAxis.ToDouble(maxValueX), 2.1));
            depthLine.Color = OxyColors.Black;

            var zeroLine = new LineSeries { LineStyle = LineStyle.LongDash };
            zeroLine.Points.Add(new DataPoint(DateTimeAxis.ToDouble(minValueX), 0));
            zeroLine.Points.Add(new DataPoint(DateTimeAxis.ToDouble(maxValueX), 0));
            zeroLine.Color = OxyColors.Black;

            foreach (DataTag startTag in starts)
            {
                // The raw tag time is compared with the window minimum, and on a match the tag
                // itself is moved one second later. The change stays on the DataTag in
                // selectedEvent and is seen by the later loops and by any later call.
                if (startTag.GetDateTimeValue().Equals(minValueX))
                {
                    startTag.SetDateTimeValue(startTag.GetDateTimeValue().AddSeconds(1));
                }
                // The window is half-open: a tag exactly at the minimum is drawn, and one exactly
                // at the maximum is not.
                if (TimeDefinition(startTag.GetDateTimeValue()) >= minValueX &&
                    TimeDefinition(startTag.GetDateTimeValue()) < maxValueX)
                {
                    //START
                    LineStyle style = LineStyle.LongDash;
                    // Start events are drawn as green dashed lines across the whole depth range.
                    OxyColor color2 = OxyColor.FromRgb(0, 255, 0);
                    plotModel.Annotations.Add(
                        new LineAnnotation
                        {
                            Type = LineAnnotationType.Vertical,
                            X = DateTimeAxis.ToDouble(TimeDefinition(startTag.GetDateTimeValue())),
                            MinimumY = minimumDepth,
                            MaximumY = maximumDepth,
                            Color = color2,
                            LineStyle = style,
                            StrokeThickness = 2
                        });
                }
            }

            foreach (DataTag endTag in stops)
            {
                if (endTag.GetDateTimeValue().Equals(minValueX))
                {
                    endTag.SetDateTimeValue(endTag.GetDateTimeValue().AddSeconds(1));
                }
                if (TimeDefinition(endTag.GetDateTimeValue()) >= minValueX &&
                    TimeDefinition(endTag.GetDateTimeValue()) < maxValueX)
                {
                    //END
                    LineStyle style = LineStyle.LongDash;
                    // Stop events are drawn in red with the same style as starts.
                    OxyColor color2 = OxyColor.FromRgb(255, 0, 0);
                    plotModel.Annotations.Add(
                        new LineAnnotation
                        {
                            Type = LineAnnotationType.Vertical,
                            X = DateTimeAxis.ToDouble(TimeDefinition(endTag.GetDateTimeValue())),
                            MinimumY = minimumDepth,
                            MaximumY = maximumDepth,
                            Color = color2,
                            LineStyle = style,
                            StrokeThickness = 2
                        });
                }
            }

            // This pass draws only PAUSE_BUTTON markers, as dotted lines in colorPaused. Other
            // marker names get no line here, so POWER_BUTTON tags are collected but never drawn.
            foreach (DataTag timeMarker in time_markers)
            {
                if (timeMarker.GetDateTimeValue().Equals(minValueX))
                {
                    timeMarker.SetDateTimeValue(timeMarker.GetDateTimeValue().AddSeconds(1));
                }
                if (TimeDefinition(timeMarker.GetDateTimeValue()) >= minValueX &&
                    TimeDefinition(timeMarker.GetDateTimeValue()) < maxValueX)
                {
                    LineStyle style = LineStyle.LongDash;
                    OxyColor color = OxyColors.Black;
                    //PAUSES
                    if (timeMarker.dataName.Contains("PAUSE_BUTTON"))
                    {
                        style = LineStyle.Dot;
                        color = colorPaused;
                        plotModel.Annotations.Add(
                            new LineAnnotation
                            {
                                Type = LineAnnotationType.Vertical,
                                X = DateTimeAxis.ToDouble(TimeDefinition(timeMarker.GetDateTimeValue())),
                                MinimumY = minimumDepth,
                                MaximumY = maximumDepth,
                                Color = color,
                                LineStyle = style,
                                StrokeThickness = 2
                            });
                    }
                }
            }

            minValueX = maxValueX;
            return plotModel;
        }
        public abstract List<string> PlotAndAnalyzeCompressions();
        /// <summary>
        /// Turns a whole stream into a "base64:" string. The stream is rewound to position 0, so
        /// the bytes are read from its start whatever position it had before. A null stream gives
        /// an empty string.
        /// </summary>
        public string MakeBase64MigraDocFilename(MemoryStream strm)
        {
            if (strm == null)
            {
                return "";
            }
            Int32 length = (int)strm.Length;
            Byte[] bytes = new Byte[length];
            Int64 position = strm.Seek(0, SeekOrigin.Begin);
            length -= (int)position;
            strm.Read(bytes, (int)position, length);
            return "base64:" + Convert.ToBase64String(bytes);
        }
            
        public string GenerateGraphAddress(string name)
        {
            try
            {
                // Any failure in this block gives an empty string, including a resource that does
                // not exist or is not a Bitmap.
                var _rm = new ResourceManager("ARMReporting.Properties.Resources", Assembly.GetExecutingAssembly());
                Bitmap img = (Bitmap)_rm.GetObject(name);
                MemoryStream fileNameStrm = new MemoryStream();
                img.Save(fileNameStrm, img.RawFormat);
                img.Dispose();
                if(fileNameStrm == null)
                {
                    throw new ArgumentException("No resource with name " + name);
                }
                return MakeBase64MigraDocFilename(fileNameStrm);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Draws the model as a PNG of the given pixel size, 700 by 225 by default, and encodes it
        /// with MakeBase64MigraDocFilename. A null model gives an empty string.
        /// </summary>
        public string GenerateGraphAddress(IPlotModel model, int width = 700, int height = 225)
        {
            //Not really file name, but uri including base64 encoded graph
            if (model == null)
            {
                return "";
            }
            MemoryStream fileNameStrm = new MemoryStream();
            PngExporter pngExporter = new PngExporter() { Width = width, Height = height };
            pngExporter.Export(model, fileNameStrm);

            if (fileNameStrm != null)
            {
                return MakeBase64MigraDocFilename(fileNameStrm);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Finds the first tag whose name contains "RUN" and the last ADJUST_DOWN_BUTTON tag before
        /// it, and returns how long before StartCompressionDateTime that button was pressed. The
        /// button time is put through TimeDefinition, so the argument must be in display time. For
        /// example, a button at 10:00:05 and a start at 10:00:08 give 3 seconds. It returns zero
        /// when there is no RUN tag, the RUN tag is first in the list, there is no earlier button
        /// press, or the difference is not positive.
        /// </summary>
        public TimeSpan DetermineStartCompressionEvent(DateTime StartCompressionDateTime)
        {
            TimeSpan adjustTime = TimeSpan.Zero;
            List<DataTag> dataTags = selectedEvent.GetTagList();
            int runStatusIndex = dataTags.FindIndex(dt => dt.dataName.Contains("RUN"));
            if(runStatusIndex > 0)
            {
                // The RUN tag is kept in the range, so a button tag after it in the list is not
                // searched.
                dataTags = dataTags.GetRange(0, runStatusIndex + 1);
                if (dataTags.FindLast(dt => dt.dataName == "ADJUST_DOWN_BUTTON") != null)
                {
                    DateTime adjDownDateTime = TimeDefinition(dataTags.FindLast(dt => dt.dataName == "ADJUST_DOWN_BUTTON")
                    .GetDateTimeValue());
                    adjustTime = StartCompressionDateTime.Subtract(adjDownDateTime);
                }
                if (adjustTime.TotalMilliseconds > 0)
                {
                    return adjustTime;
                }
            }
            return TimeSpan.Zero;
        }

            /// <summary>
            /// Draws a pie of protocol, continuous and paused shares of activeDuration. Example:
            /// with activeDuration 100 s and 20 s paused, prctActive is 80. With 30,000 ms protocol
            /// and 10,000 ms continuous, the slices are 60, 20 and 20 percent. Slices that round to
            /// zero are left out.
            /// </summary>
            protected string GenerateCompressionRatioPieChart(int width = 325, int height = 125, bool compFractionCalc = false)
        {
            //PROTOCOL, CONTINUOUS, PAUSED

            double prctActive = Math.Round(CommonUtils.boundPercent((1d - ((totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds))) * 100d));
            // This side effect on compressionFraction happens on every call, before any slice is
            // built.
            compressionFraction = prctActive;
            double protocolCompsTime = 0d;
            double continuousCompTime = 0d;


            foreach (Tuple<string, double> row in this.CompressionOverViewData)
            {
                if (row.Item1 != null)
                {

                    if (row.Item1.Contains("PROTOCOL"))
                    {
                        protocolCompsTime += row.Item2;
                    }
                    else if (row.Item1.Contains("CONTINUOUS"))
                    {
                        continuousCompTime += row.Item2;
                    }
                }
                else
                {
                    // Entries labelled "PAUSE" add to neither total. The paused slice comes from
                    // totalTimePaused alone.
                    continuousCompTime += row.Item2;
                }

            }

            // Converting to seconds does not change the shares below, since only their ratio is
            // used.
            protocolCompsTime = protocolCompsTime / 1000d;
            continuousCompTime = continuousCompTime / 1000d;

            // The non-paused percentage is split between protocol and continuous in proportion to
            // their times.
            double percProt = Math.Round(CommonUtils.boundPercent((protocolCompsTime / (protocolCompsTime + continuousCompTime)) * prctActive));
            double percCont = Math.Round(CommonUtils.boundPercent((continuousCompTime / (protocolCompsTime + continuousCompTime)) * prctActive));
            double percPaused = Math.Round(CommonUtils.boundPercent((totalTimePaused.TotalMilliseconds / activeDuration.TotalMilliseconds) * 100));
            // With compFractionCalc set, compressionFraction is taken from the rounded paused
            // share instead of the value set above.
            if (compFractionCalc)
            {
                compressionFraction = 100d - percPaused;
            }
            List<Tuple<string, double>> piPercents = new List<Tuple<string, double>>();
            if(percProt > 0)
            {
                piPercents.Add(Tuple.Create("PROTOCOL", percProt));
            }
            if(percCont> 0)
            {
                piPercents.Add(Tuple.Create("CONTINUOUS", percCont));
            }
            if(percPaused > 0)
            {
                piPercents.Add(Tuple.Create("PAUSED", percPaused));
            }

            PlotModel plotModel = new PlotModel();

            //Pie chart defs
            PieSeries series = new PieSeries {
                InnerDiameter = 0.1,
                StrokeThickness = 0f,
                StartAngle = 360,
            };
            series.InsideLabelFormat = "";
            // Only the outer labels show text: the slice value followed by a percent sign.
            series.OutsideLabelFormat = "{0}%";
            series.TickHorizontalLength = 1.0;
            series.TickRadialLength = 1.0;
            foreach (Tuple<string, double> tup in piPercents)
            {
                var label = tup.Item1;
                double amount = tup.Item2;
                //define color
                OxyColor color = colorAllPauses;
                // Any label not matched here keeps the colorAllPauses fill.
                switch (label)
                {
                    case "CONTINUOUS":
                        color = colorContinuous;
                        break;
                    case "PROTOCOL":
                        color = colorProtocol;
                        break;
                    case "PAUSED":
                        color = colorAllPauses;
                        break;
                    default:
                        break;
                }
                series.Slices.Add(new PieSlice(label, amount) { Fill = color });
            }
            plotModel.Series.Add(series);
            return GenerateGraphAddress(plotModel, width, height);
        }

        /// <summary>
        /// Draws one slice per overview entry, sized by its duration in milliseconds cut to a whole
        /// number. Each entry adds to timeTotal, including ones skipped for an unknown label or for
        /// equalling msFor1Compression.
        /// </summary>
        protected string GenerateCompressionOverviewPieChart(List<Tuple<string, double>> piData = null, int width = 325, int height = 125)
        {
            PlotModel plotModel = new PlotModel();
            PieSeries series = new PieSeries
            {
                InnerDiameter = 0,
                StartAngle = 277.5,
                StrokeThickness = 0.0,
                ExplodedDistance = 0.1
            };
            series.InsideLabelFormat = "";
            series.OutsideLabelFormat = "";
            series.TickHorizontalLength = 0;
            series.TickRadialLength = 0;

            var compressionsAndPauses = this.CompressionOverViewData;
            double timeTotal = 0;
            for (int x = 0; x < compressionsAndPauses.Count; x++)
            {
                var label = compressionsAndPauses[x].Item1;
                double time = compressionsAndPauses[x].Item2;
                timeTotal += time;
                if (time != msFor1Compression)
                {
                    switch (label)
                    {
                        //pause and compression color ratio
                        case "PROTOCOL":
                            series.Slices.Add(new PieSlice(label, (int)time) { Fill = colorProtocol });
                            break;
                        case "CONTINUOUS":
                            series.Slices.Add(new PieSlice(label, (int)time) { Fill = colorContinuous });
                            break;
                        case "PAUSE":
                            series.Slices.Add(new PieSlice(label, (int)time) { Fill = colorNonProtocolPauses });
                            break;
                        default:
                            break;
                    }
                }
            }
            // Two exploded marker slices, end first and then start, are added after the data, each
            // sized at 2% of the total. The cast applies to timeTotal before the multiplication,
            // so a total of 60,000.7 ms gives 1,200 per marker.
            series.Slices.Add(new PieSlice("End Compr", (int)timeTotal * .02) { Fill = colorEndCompression, IsExploded = true });
            series.Slices.Add(new PieSlice("Start Compr", (int)timeTotal * .02) { Fill = colorStartCompression, IsExploded = true });
            plotModel.Series.Add(series);
            return GenerateGraphAddress(plotModel, width, height);
        }

        /// <summary>
        /// Axis values are in inches. With MetricConversion on, they are converted with
        /// CommonUtils.InchesToCentimeters and shown with a "cm" suffix; otherwise they are shown
        /// unchanged with an "inch" suffix.
        /// </summary>
        private string TickFormatter(double d)
        {
            if (rptManager.MetricConversion)
            {
                return CommonUtils.InchesToCentimeters(d).ToString() + " cm";
            }
            else
            {
                return d.ToString() + " inch";
            }
        }
    }
}
