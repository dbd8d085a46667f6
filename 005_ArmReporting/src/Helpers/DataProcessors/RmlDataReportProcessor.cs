/*
 * Builds a depth-over-time graph and pause statistics from one event's per-message stroke
 * measurements. The constructor runs PlotAndAnalyzeCompressions and builds the pie charts only if
 * it returned a graph. PlotAndAnalyzeCompressions walks the graph data in order. It draws each
 * stroke from its initial, down, hold and end positions, starts new series when the compression
 * type changes, and logs activity and pause durations. RmlCompressionOverViewFilter then supplies
 * types for activity logged before any type was known. Positions are scaled by 0.001 and shifted
 * by the starting point from FindPistonStartingPoint.
 */
using ARMCommonUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.IO;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;


namespace ArmReporting.Helpers.DataProcessors
{
    public class RmlDataReportProcessor : ArmDataReportProcessor
    {
        #region Constructors

        public RmlDataReportProcessor()
        {

        }

        /// <summary>
        /// The pie charts are skipped when no graph came back, which happens when no message holds
        /// compression data or the analysis threw.
        /// </summary>
        public RmlDataReportProcessor(DataCollection _selectedEvent, bool _localTime, TimeSpan _customerDiff, ReportManager _reportManager)
            : base(_selectedEvent, _localTime, _customerDiff, _reportManager)
        {
            localTime = _localTime;
            customerDiff = _customerDiff;
            selectedEvent = _selectedEvent;

            compressionTimeLineGraphs = PlotAndAnalyzeCompressions();

            rptManager = _reportManager;
            if (compressionTimeLineGraphs.Count > 0)
            {
                compressionFractionPieChart = GenerateCompressionRatioPieChart(325, 125, true);
                compressionOverViewPieChart = GenerateCompressionOverviewPieChart(null, 325, 125);

            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Sum of the drawn strokes' durations plus msFor1Compression for each, capped at the
        /// active duration.
        /// </summary>
        public double compressionTime;

        private DateTime FirstValidCompressionTimestamp;
        private DateTime FinalValidCompressionTimestamp;
        /// <summary>
        /// Scaled piston starting point. It is set from FindPistonStartingPoint and then
        /// overwritten on each message with 0 or that value.
        /// </summary>
        private double startpos;

        /// <summary>
        /// Returns the larger of the event's recorded count and the number of strokes drawn; 120
        /// recorded and 118 drawn gives 120.
        /// </summary>
        public int TotalCompressionCount
        {
            get
            {
                var recordedCount = (int)selectedEvent.compressionsCt;

                if (totalCompressionCount < recordedCount)
                    return recordedCount;
                else
                    return totalCompressionCount;
            }
        }
        #endregion


        /// <summary>
        /// Returns one graph address, or an empty list when no message carries compression data or
        /// anything inside the main try throws.
        /// </summary>
        public override List<String> PlotAndAnalyzeCompressions()
        {

            List<GraphData> dataList = selectedEvent.FormatGraphData();

            List<Tuple<string, double>> activityTimingGraphData = new List<Tuple<string, double>>();

            eventStartDate = selectedEvent.GetStartDateTime(true);
            eventEndDate = selectedEvent.GetEndDateTime(true);
            DateTime startDate = TimeDefinition(eventStartDate);
            DateTime endDate = TimeDefinition(eventEndDate);


            // plot the time line

            if ((dataList.Find(d => d.ContainsCompressionData == true)) != null)
            {

                // Raw positions are multiplied by 0.001 before plotting, so 25,000 becomes 25.
                double mmmultiplier = 0.001;
                // Subtracting startpos from plotted positions puts the first non-zero initial
                // position at zero.
                startpos = FindPistonStartingPoint(dataList) * mmmultiplier;

                double stroke_down_startpos = startpos;


                // The first and last messages with compression data bound the time axis, the pause
                // window and the active period.
                GraphData LastMessage = dataList.FindLast(d => d.ContainsCompressionData == true);
                GraphData firstMessage = dataList.Find(d => d.ContainsCompressionData == true);

                DateTime finalCompressionDate = TimeDefinition(LastMessage.timestamp);
                DateTime firstCompressionDate = TimeDefinition(firstMessage.timestamp);

                double minCompressValTemp = selectedEvent.GetMinCompressionValue() * mmmultiplier;
                double maxCompressValTemp = selectedEvent.GetMaxCompressionValue() * mmmultiplier;



                // Rounded to the nearest quarter, with ties going to even: 1.37 gives 1.25 and
                // 1.125 gives 1.0.
                var MinPistonLine = Math.Round(minCompressValTemp * 4, MidpointRounding.ToEven) / 4;
                var MaxPistonLine = Math.Round(maxCompressValTemp * 4, MidpointRounding.ToEven) / 4;

                #region find the maximum and minimum values and AutoScale the input axis
                double scalemargin = 0.75;

                // The recorded maximum minus the starting point, both scaled.
                compressionDepth = maxCompressValTemp - stroke_down_startpos;

                TimeSpan timeDiff = finalCompressionDate.Subtract(firstCompressionDate); ;

                // 1.5 s of margin per minute between the first and last compression messages.
                double dateOffSet = (timeDiff.TotalMinutes / 10) * 15;


                double minValue = MinPistonLine - scalemargin - stroke_down_startpos;
                double maxValue = MaxPistonLine + scalemargin - stroke_down_startpos;

                PlotModel compressionModel = InitializeSingleCompressionPlot(firstCompressionDate.AddSeconds(dateOffSet * -1), finalCompressionDate.AddSeconds(dateOffSet), minValue, maxValue, selectedEvent);

                #endregion

                // The first series starts light grey. The first type message changes compColor,
                // which closes this series on that message.
                var compColor = OxyColors.LightGray;
                var compressionSeries = new LineSeries();
                var pauseSeries = new LineSeries();
                compressionSeries.Color = compColor;




                // Stays null until a message with CompressionIdentifier arrives, so activity
                // logged before then carries a null type that RmlCompressionOverViewFilter fills
                // in later.
                string compressionType = null;
                DateTime lastCompression = default(DateTime);
                double totalCpMs = 0;
                double avgPosition = 0;
                // cpMs carries the previous drawn stroke's duration, which the next message adds
                // to the activity list.
                double cpMs = 0;

                int currentCpCount = 0;
                int currentCprCount = 0;

                TimeSpan tPause = default(TimeSpan);

                try
                {
                    foreach (var item in dataList)
                    {
                        // A type message sets the colour and type for its own stroke and for the
                        // strokes that follow.
                        if (item.CompressionIdentifier)
                        {
                            if (item.compressionType.Contains(CompressionType.PROTOCOL.ToString()))
                            {
                                compColor = colorProtocol;
                            }
                            else
                            {
                                compColor = colorContinuous;

                            }
                            compressionType = item.compressionType;

                        }


                        #region plotting
                        DateTime currentDate = TimeDefinition(item.timestamp);



                        try
                        {
                            // Adds the previous stroke's time to the current activity entry. avgPosition
                            // still holds the previous stroke's value here, because it is reset
                            // only below. The very first append on an empty list throws and falls
                            // into the catch.
                            if (cpMs > 0 && avgPosition > 1)
                            {
                                var currentTag = activityTimingGraphData[activityTimingGraphData.Count - 1];

                                if (currentTag.Item1 == compressionType)
                                {
                                    var accumulatedTime = currentTag.Item2;
                                    activityTimingGraphData[activityTimingGraphData.Count - 1] = Tuple.Create(compressionType, accumulatedTime + cpMs);
                                }
                                else
                                {
                                    activityTimingGraphData.Add(Tuple.Create(compressionType, cpMs));
                                }
                            }
                        }
                        catch
                        {
                            activityTimingGraphData.Add(Tuple.Create(compressionType, cpMs));
                        }



                        // add in a check for sequential compressions.  If the time difference is 0, then increment the ms count
                        if (lastCompression.Equals(currentDate))
                        {
                            // lastCompression is where the previous message's stroke path ended,
                            // so equal times mean back-to-back strokes and no pause check is made.
                            currentDate = currentDate.AddMilliseconds(msFor1Compression);
                        }
                        else
                        {
                            timeDiff = currentDate.Subtract(lastCompression);

                            // A gap counts only if it is 1000 ms or more after msFor1Compression
                            // is taken off. It also has to fall between one second after the first
                            // compression message and the last one. That window keeps out the
                            // first message's gap from default(DateTime).
                            double timediff_ms = timeDiff.TotalMilliseconds - msFor1Compression;

                            if (currentDate >= firstCompressionDate.AddSeconds(1) && currentDate <= finalCompressionDate && timediff_ms >= 1000)
                            {
                                // Every counted gap goes into tPause, but a gap under 3500 ms
                                // while the type is protocol is left out of the activity list.
                                tPause += TimeSpan.FromMilliseconds(timediff_ms);



                                if (compressionType == null || !compressionType.Contains(CompressionType.PROTOCOL.ToString()) || timediff_ms >= 3500)
                                {
                                    // An empty list throws on index -1 and the catch adds the
                                    // first entry; a pause that follows a pause is merged into it.
                                    try
                                    {
                                        var currentTag = activityTimingGraphData[activityTimingGraphData.Count - 1];
                                        if (currentTag.Item1 == CompressionType.PAUSE.ToString())
                                        {
                                            var accumulatedTime = currentTag.Item2;
                                            activityTimingGraphData[activityTimingGraphData.Count - 1] = Tuple.Create(CompressionType.PAUSE.ToString(), accumulatedTime + timediff_ms);
                                        }
                                        else
                                        {
                                            activityTimingGraphData.Add(Tuple.Create(CompressionType.PAUSE.ToString(), timediff_ms));
                                        }
                                    }
                                    catch
                                    {
                                        activityTimingGraphData.Add(Tuple.Create(CompressionType.PAUSE.ToString(), timediff_ms));
                                    }
                                }
                            }
                        }

                        #endregion

                        avgPosition = 0;
                        List<double> strokeDepths = new List<double>();
                        List<double> strokeTimes = new List<double>();
                        List<double> flexTimes = new List<double>();
                        List<double> flexDepths = new List<double>();

                        // The flex point, drawn only for engineering use, is the down position
                        // less 0.1. For device major version 2 it is the down position less
                        // Stroke_flex_mils, which is not scaled.
                        double fixedOffset = .1;
                        double cdist;
                        // A message with no down position is plotted unshifted, and the field
                        // keeps that 0 until the next message.
                        if (item.Stroke_down_position == 0)
                            startpos = 0;
                        else
                            startpos = stroke_down_startpos;
                        cdist = item.Stroke_down_position * mmmultiplier - fixedOffset - startpos;
                        if (selectedEvent.DeviceVersion.Major == 2)
                        {
                            cdist = (item.Stroke_down_position * mmmultiplier) - (item.Stroke_flex_mils) - startpos;
                        }
                        flexTimes.Add(DateTimeAxis.ToDouble(currentDate));
                        flexDepths.Add(cdist);

                        // Stroke path: the initial position at the message time, the down position
                        // after Stroke_down_duration / 100 ms, the hold position after
                        // Stroke_hold_duration / 100 more, and the end position after
                        // Stroke_up_duration / 100 more. currentDate ends at the end of the path.
                        cdist = ((item.Stroke_initial_pos * mmmultiplier) - startpos);
                        strokeTimes.Add(DateTimeAxis.ToDouble(currentDate));
                        strokeDepths.Add(cdist);
                        currentDate = currentDate.AddMilliseconds(item.Stroke_down_duration / 100);


                        cdist = item.Stroke_down_position * mmmultiplier - startpos;
                        avgPosition += cdist;
                        strokeTimes.Add(DateTimeAxis.ToDouble(currentDate));
                        strokeDepths.Add(cdist);

                        currentDate = currentDate.AddMilliseconds(item.Stroke_hold_duration / 100);

                        cdist = (item.Stroke_hold_pos) * mmmultiplier - startpos;
                        avgPosition += cdist;
                        strokeTimes.Add(DateTimeAxis.ToDouble(currentDate));
                        strokeDepths.Add(cdist);

                        currentDate = currentDate.AddMilliseconds(item.Stroke_up_duration / 100);

                        cdist = item.Stroke_end_pos * mmmultiplier - startpos;
                        strokeTimes.Add(DateTimeAxis.ToDouble(currentDate));
                        strokeDepths.Add(cdist);

                        // The mean of the down and hold points, so 30 and 28 give 29. At zero or
                        // less, the message is neither drawn nor counted.
                        avgPosition = avgPosition / 2;

                        if (avgPosition > 0)
                        {
                            try
                            {
                                // Measured from the end of the previous path to the end of this
                                // one, so this stroke's own duration is included.
                                timeDiff = currentDate.Subtract(lastCompression);
                                // A gap of two seconds or more breaks the line.
                                if (timeDiff.TotalSeconds >= 2)
                                {
                                    compressionSeries.Points.Add(DataPoint.Undefined);

                                    // implemented pause v compression breaks
                                    pauseSeries.Points.Add(DataPoint.Undefined);
                                }

                                #region this code plots Depth
                                for (int loop = 0; loop < strokeTimes.Count; loop++)
                                {
                                    compressionSeries.Points.Add(new DataPoint(strokeTimes[loop], strokeDepths[loop]));
                                }
                                #endregion

                                #region this code plots pauses
                                if (rptManager.engineeringUse)
                                {
                                    // In engineering mode, the axis at index 1 is reset to the
                                    // unshifted quarter lines each time a stroke is drawn.
                                    compressionModel.Axes[1].Minimum = MinPistonLine - scalemargin;
                                    compressionModel.Axes[1].Maximum = MaxPistonLine + scalemargin;

                                    // implemented pause v depth break
                                    pauseSeries.LineStyle = OxyPlot.LineStyle.Dot;

                                    for (int loop = 0; loop < flexTimes.Count; loop++)
                                    {
                                        pauseSeries.Points.Add(new DataPoint(flexTimes[loop], flexDepths[loop]));
                                    }
                                }
                                #endregion
                            }
                            catch (Exception) { }

                            // Uses the same divide-by-100 durations as the plotted path, and cpMs
                            // then adds msFor1Compression on top.
                            var durationCompression = item.Stroke_down_duration / 100 + item.Stroke_hold_duration / 100
                                + item.Stroke_up_duration / 100;


                            cpMs = durationCompression + msFor1Compression;

                            totalCpMs += cpMs;
                            currentCpCount++;


                            // The current type's colour, which the series being filled takes
                            // on only after this message.
                            if (compColor == colorProtocol)
                                currentCprCount++;

                            pauseSeries.Color = OxyColors.Purple;

                            // Depth per stroke; messages with no stroke add none.
                            compressionDepths.Add(((item.Stroke_start - item.Stroke_down_position) * mmmultiplier * -1) - item.Stroke_flex_mils);
                        }

                        // Writes the message's positions to the console on every message, whether
                        // drawn or not.
                        System.Console.WriteLine($"Stroke Start: {item.Stroke_start * mmmultiplier} Stroke Down Pos: {item.Stroke_down_position * mmmultiplier}" +
                            $" Flex mils {item.Stroke_flex_mils} " +
                            $"Stroke End Pos: {item.Stroke_end_pos * mmmultiplier} Stroke " +
                            $"Hold Pos: {item.Stroke_hold_pos}");
                        // Set to the end of this message's stroke path whether or not it was
                        // drawn, so the next gap is measured from there.
                        lastCompression = currentDate;

                        // On a type change, the finished series and its pause series go into the
                        // model. This message's points were already added to the outgoing series,
                        // so it is drawn in the previous colour.
                        if (compColor != compressionSeries.Color)
                        {
                            compressionModel.Series.Add(compressionSeries);
                            compressionModel.Series.Add(pauseSeries);
                            compressionSeries = new LineSeries();
                            compressionSeries.Color = compColor;

                            pauseSeries = new LineSeries();
                            // Added for compression v pause on depth
                            pauseSeries.Color = OxyColors.Purple;
                        }

                        // On the last compression message, the open series is added if it has
                        // points, its cpMs goes into the activity list, and the loop stops, so any
                        // later messages are ignored.
                        if (item.Equals(LastMessage))
                        {
                            try
                            {
                                if (compressionSeries.Points.Count > 0)
                                {
                                    compressionModel.Series.Add(compressionSeries);
                                    // Compression v Pause on depth graph
                                    compressionModel.Series.Add(pauseSeries);
                                }

                            }
                            catch (Exception) { }
                            try
                            {
                                var currentTag = activityTimingGraphData[activityTimingGraphData.Count - 1];
                                if (currentTag.Item1 == compressionType)
                                {
                                    var accumulatedTime = currentTag.Item2;
                                    activityTimingGraphData[activityTimingGraphData.Count - 1] = Tuple.Create(compressionType, accumulatedTime + cpMs);
                                }
                                else
                                {
                                    activityTimingGraphData.Add(Tuple.Create(compressionType, cpMs));
                                }
                                break;
                            }
                            catch (Exception) { break; }
                        }
                    }

                    List<string> graphList = new List<string>();
                    graphList.Add(GenerateGraphAddress(compressionModel, 1000, 500));
                    // If compressionDepths is empty, Average throws and the outer catch returns an
                    // empty graph list.
                    this.averageCompressionDepth = compressionDepths.Average();
                    Console.WriteLine(averageCompressionDepth);
                    this.compressionTime = totalCpMs;
                    this.protocolCompressionCount = currentCprCount;
                    this.totalCompressionCount = currentCpCount;
                    this.FirstValidCompressionTimestamp = firstCompressionDate;
                    this.FinalValidCompressionTimestamp = finalCompressionDate.Add(TimeSpan.FromMilliseconds(1000)); // add an extra second to account for the compression device processing / sampling time.

                    // The start pause both stretches the active period back and counts as paused
                    // time.
                    TimeSpan rmlPause = this.DetermineStartCompressionEvent(FirstValidCompressionTimestamp);

                    // With the first message at 10:00:00, the final one at 10:02:00 plus the added
                    // second, and a 5 s start pause, the active duration is 126 s.
                    activeDuration = FinalValidCompressionTimestamp.Subtract(FirstValidCompressionTimestamp.Subtract(rmlPause));

                    // 297 ms per full block of 30 protocol compressions, using integer division:
                    // 95 compressions give 3 × 297 = 891 ms.
                    TimeSpan protocolBreaks = TimeSpan.FromMilliseconds((protocolCompressionCount / 30) * 297);
                    totalTimePaused = tPause + protocolBreaks + rmlPause;
                    // Capped so the stroke time never exceeds the active period.
                    if (compressionTime > activeDuration.TotalMilliseconds)
                        compressionTime = activeDuration.TotalMilliseconds;

                    // The pause queries below read the filtered list, in which null-typed activity
                    // entries have been relabelled.
                    CompressionOverViewData = RmlCompressionOverViewFilter(activityTimingGraphData);

                    // get the longest pause
                    try
                    {
                        // With no PAUSE entries, Max throws and the longest pause falls back to
                        // the start pause.
                        longestPause = TimeSpan.FromMilliseconds(CompressionOverViewData.FindAll(xx => xx.Item1 == CompressionType.PAUSE.ToString()).Max(x => x.Item2));
                    }
                    catch
                    {
                        longestPause = rmlPause;
                    }

                    // get the number of pauses that are 10 seconds or longer
                    try
                    {
                        tenSecondPauseCount = CompressionOverViewData.FindAll(ex => ex.Item1 == CompressionType.PAUSE.ToString() && ex.Item2 >= 10000).Count();
                    }
                    catch
                    {
                        // When the query throws, the count rests on the start pause alone.
                        if (rmlPause.TotalMilliseconds > 10000)
                        {
                            tenSecondPauseCount = 1;
                        }
                        else
                        {
                            tenSecondPauseCount = 0;
                        }
                    }

                    // get the number of pauses that are 20 seconds or longer
                    try
                    {
                        twentySecondPauseCount = CompressionOverViewData.FindAll(sx => sx.Item1 == CompressionType.PAUSE.ToString() && sx.Item2 >= 20000).Count();
                    }
                    catch {
                        if (rmlPause.TotalMilliseconds > 10000)
                        {
                            twentySecondPauseCount = 1;
                        }
                        else
                        {
                            twentySecondPauseCount = 0;
                        }
                    }


                    return graphList;

                }
                catch (Exception)
                {

                    return new List<String>();
                }
            }
            else
            {
                return new List<String>();
            }


        }


        /// <summary>
        /// Gives each null-typed entry with a positive duration the type of the next non-PAUSE
        /// entry. The search runs from the entry after it up to, but not including, the last entry.
        /// The list is changed in place and returned. Example: (null, 1200), (PAUSE, 2000),
        /// (PROTOCOL, 5000), (CONTINUOUS, 300) turns the first entry into (PROTOCOL, 1200).
        /// </summary>
        List<Tuple<String, double>> RmlCompressionOverViewFilter(List<Tuple<String, double>> piCompressionOverViewData)
        {
            try
            {
                #region Replace null compressionType with the next item that is not null
                if (piCompressionOverViewData.Exists(pi => pi.Item1 == null))
                {
                    for (int inc = piCompressionOverViewData.FindIndex(pi => pi.Item1 == null);
                            inc < piCompressionOverViewData.Count; inc++)
                    {

                        // Null entries with zero duration keep their null type.
                        if (piCompressionOverViewData[inc].Item1 == null && piCompressionOverViewData[inc].Item2 > 0)
                        {
                            // Find returns null when no entry qualifies, so reading Item1 throws.
                            // A null type inside the range throws in Contains, and at the last
                            // index GetRange gets a count of -1. Each of these lands in the catch,
                            // which returns the list with the entries relabelled so far.
                            var nextCompression = piCompressionOverViewData.GetRange(inc + 1, piCompressionOverViewData.Count - (inc + 1) - 1).Find(dt => !dt.Item1.Contains("PAUSE")).Item1;
                            var newDuration = piCompressionOverViewData[inc].Item2;
                            piCompressionOverViewData[inc] = Tuple.Create(nextCompression, newDuration);
                        }

                    }
                    return piCompressionOverViewData;
                }
                else
                {
                    return piCompressionOverViewData;
                }
                #endregion
            }
            catch (Exception)
            {
                return piCompressionOverViewData;
            }
        }

        /// <summary>
        /// Returns the first non-zero raw Stroke_initial_pos in message order, unscaled, or 0 when
        /// every message has 0.
        /// </summary>
        private double FindPistonStartingPoint(List<GraphData> dataList)
        {
            foreach (GraphData item in dataList)
            {
                if (item.Stroke_initial_pos != 0)
                {
                    return item.Stroke_initial_pos;
                }
            }
            return 0;
        }
    }
}
