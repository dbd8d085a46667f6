/*
 * Turns one event's compression history into a timeline graph and pause statistics. The
 * constructor runs PlotAndAnalyzeCompressions first and then builds the two pie charts.
 * PlotAndAnalyzeCompressions passes the history through filterHistoryCompressions, which folds
 * split runs back together and takes error entries off their run's count. It then draws every
 * compression as the same four-point shape and records a list of activity and pause durations. The
 * total pause time, the longest pause and the 10 and 20 second pause counts come from those
 * durations, the stroke count and the active period.
 */
using ARMCommonUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using System.IO;
using System.Windows.Forms;
using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;

namespace ArmReporting.Helpers.DataProcessors
{
    public class RmhDataReportProcessor : ArmDataReportProcessor
    {

        #region Constructors

        public RmhDataReportProcessor()
        {

        }

        /// <summary>
        /// The timeline is built first, so the counts, pause fields and CompressionOverViewData it
        /// fills are already set when the pie chart methods run.
        /// </summary>
        public RmhDataReportProcessor(DataCollection _selectedEvent, bool _localTime, TimeSpan _customerDiff, ReportManager _reportManager)
            : base(_selectedEvent, _localTime, _customerDiff, _reportManager)
        {
            localTime = _localTime;
            customerDiff = _customerDiff;
            selectedEvent = _selectedEvent;

            compressionTimeLineGraphs = PlotAndAnalyzeCompressions();

            compressionFractionPieChart = GenerateCompressionRatioPieChart(325, 125, false);

            compressionOverViewPieChart = GenerateCompressionOverviewPieChart(null, 325, 125);

            rptManager = _reportManager;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed 594 ms per compression, so 100 compressions give 59,400 ms. The pause calculation
        /// below takes this off the active time.
        /// </summary>
        public double CompressionTime
        {
            get
            {
                return totalCompressionCount * msFor1Compression;
            }
        }

        #endregion

        /// <summary>
        /// Returns one graph address when the event has recorded compressions, and an empty list
        /// otherwise. Only history entries whose type contains PROTOCOL or CONTINUOUS are drawn.
        /// The start of the active period comes from the first entry whose type contains RUN.
        /// </summary>
        public override List<String> PlotAndAnalyzeCompressions()
        {
            // Ordered (type, milliseconds) entries for activity spans and pauses. A pause that
            // follows a pause is merged into it, while activity entries are always appended.
            List<Tuple<string, double>> activityTimingGraphData = new List<Tuple<string, double>>();
            eventStartDate = selectedEvent.GetStartDateTime(true);
            eventEndDate = selectedEvent.GetEndDateTime(true);
            if (selectedEvent.compressionsCt > 0)
            {


                var compressionSeries = new LineSeries();
                DataTag currentDataTag = new DataTag();
                OxyColor compColor = OxyColors.Gray;
                double gapMs = 0;


                DateTime startDate = TimeDefinition(eventStartDate);
                DateTime endDate = TimeDefinition(eventEndDate);

                double minCompressValTemp = selectedEvent.GetMinCompressionValue();
                double maxCompressValTemp = selectedEvent.GetMaxCompressionValue();



                // The y axis is fixed from -0.2 to 2.4 because every stroke is drawn from 0 up to
                // 2.2, not at its measured depth.
                double minCompressVal = -0.2;
                double maxCompressVal = 2.4;

                // compressionDepth comes from the recorded minimum and maximum, not from the drawn
                // shape.
                compressionDepth = maxCompressValTemp - minCompressValTemp;

                // Margin in seconds on each side of the time axis: 1.5 s per minute of event, so a
                // 20-minute event gets 30 s before and after.
                double dateOffSet = (endDate.Subtract(startDate).TotalMinutes / 10) * 15;

                PlotModel compressionModel = InitializeSingleCompressionPlot(startDate.AddSeconds(dateOffSet * -1), endDate.AddSeconds(dateOffSet), minCompressVal, maxCompressVal, selectedEvent);
                List<Tuple<DateTime, string, double>> filteredCompression = filterHistoryCompressions(selectedEvent.FormatGraphHistoryData());

                DateTime firstCompression = DateTime.MinValue;
                DateTime lastCompression;
                // default(DateTime) equals DateTime.MinValue, so the MinValue check below records
                // no pause for the first drawn entry.
                lastCompression = default(DateTime);
                foreach (Tuple<DateTime, string, double> compression in filteredCompression)
                {
                    if (compression.Item2.Contains("PROTOCOL") || compression.Item2.Contains("CONTINUOUS"))
                    {
                        DateTime strokeTime = TimeDefinition(compression.Item1);
                        // firstCompression is the start of this entry, while lastCompression still
                        // holds where the previous entry's strokes ended, so gapMs is the idle
                        // time between entries. Gaps under one second are not counted.
                        firstCompression = strokeTime;
                        gapMs = (firstCompression - lastCompression).TotalMilliseconds;

                        if (gapMs >= 1000 && lastCompression != DateTime.MinValue)
                        {
                            totalTimePaused += TimeSpan.FromMilliseconds(gapMs);
                            // On an empty list, index -1 throws ArgumentOutOfRangeException and
                            // the catch adds the first entry.
                            try
                            {
                                var currentTag = activityTimingGraphData[activityTimingGraphData.Count - 1];
                                if (currentTag.Item1 == CompressionType.PAUSE.ToString())
                                {
                                    var accumulatedTime = currentTag.Item2;
                                    activityTimingGraphData[activityTimingGraphData.Count - 1] = Tuple.Create(CompressionType.PAUSE.ToString(), accumulatedTime + gapMs);
                                }
                                else
                                {
                                    activityTimingGraphData.Add(Tuple.Create(CompressionType.PAUSE.ToString(), gapMs));
                                }
                            }
                            catch
                            {
                                activityTimingGraphData.Add(Tuple.Create(CompressionType.PAUSE.ToString(), gapMs));
                            }

                        }

                        // Item3 is the number of compressions in the entry, and each one becomes
                        // its own series.
                        for (int loop = 0; loop < compression.Item3; loop++)
                        {

                            // accounting for Suspected technique
                            if (compression.Item2.Contains("PROTOCOL") && (loop % 30) == 0)
                            {
                                // The check also fires at loop 0, so a protocol entry of 30
                                // strokes gets one 3 s shift and one of 31 strokes gets two.
                                strokeTime = strokeTime.AddMilliseconds(3000);  // if the count is divisible by 30 add an additional 3 seconds to the calculation
                            }


                            // Stroke shape: 0 at t, 2.2 at t+159, 2.2 at t+435, and 0 again at
                            // t+594 ms, which is also where the next stroke starts.
                            compressionSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(strokeTime), 0));
                            strokeTime = strokeTime.AddMilliseconds(159);  //45% of total 354 ms

                            compressionSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(strokeTime), 2.2));

                            strokeTime = strokeTime.AddMilliseconds(276);       // 78% of the total 354 ms         
                            compressionSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(strokeTime), 2.2));
                            strokeTime = strokeTime.AddMilliseconds(159);      //45% of total 354 ms

                            compressionSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(strokeTime), 0));

                            if (compression.Item2.Contains("PROTOCOL"))
                            {
                                compColor = colorProtocol;
                            }
                            else if (compression.Item2.Contains("CONTINUOUS"))
                            {
                                compColor = colorContinuous;

                            }
                            compressionSeries.Color = compColor;

                            // Each stroke goes into the model as a separate series carrying its
                            // entry's colour, and a fresh series is made for the next stroke.
                            compressionModel.Series.Add(compressionSeries);

                            compressionSeries = new LineSeries();

                            if (compression.Item2.Contains("PROTOCOL"))
                            {
                                protocolCompressionCount++;
                            }
                            totalCompressionCount++;

                        }

                        // strokeTime now sits after the last stroke, so ms is the drawn span of
                        // the entry, including any protocol shifts. For 10 continuous strokes that
                        // is 5,940 ms.
                        lastCompression = strokeTime;
                        var ms = (lastCompression - firstCompression).TotalMilliseconds;
                        if (ms > 0)
                        {
                            if (compression.Item2.Contains("PROTOCOL"))
                            {
                                activityTimingGraphData.Add(Tuple.Create(CompressionType.PROTOCOL.ToString(), ms));
                            }
                            else if (compression.Item2.Contains("CONTINUOUS"))
                            {
                                activityTimingGraphData.Add(Tuple.Create(CompressionType.CONTINUOUS.ToString(), ms));
                            }
                        }

                    }

                }
                // The active period starts at this RUN entry's time, moved back by the pause that
                // DetermineStartCompressionEvent returns for it. It ends where the last drawn
                // stroke ends.
                DateTime activeStartDate = TimeDefinition(filteredCompression.Find(dt => dt.Item2.Contains("RUN")).Item1);
                TimeSpan startPause = DetermineStartCompressionEvent(activeStartDate);
                activeDuration = lastCompression - activeStartDate.Subtract(startPause);



                // Integer division: 95 protocol compressions give 3 × 3000 = 9,000 ms.
                int suspectedPauseMs = (protocolCompressionCount / 30) * 3000;  // 3000 ms

                // The pause total is recomputed as active time minus CompressionTime (594 ms per
                // compression) plus the protocol gaps. For example, 120,000 − 100 × 594 + 6000 =
                // 66,600 ms.
                totalTimePaused = TimeSpan.FromMilliseconds(activeDuration.TotalMilliseconds - CompressionTime + suspectedPauseMs);

                // When the strokes outlast the active time, the result is negative. It is then
                // replaced by startPause alone, because adding zero.Add(startPause) to zero gives
                // startPause.
                if (totalTimePaused.TotalMilliseconds < 0)
                {
                    totalTimePaused = TimeSpan.Zero;
                    totalTimePaused += totalTimePaused.Add(startPause);
                }
                // The overview keeps the gap-based pauses from the loop, while totalTimePaused
                // uses the formula above, so the two need not agree.
                CompressionOverViewData = activityTimingGraphData;

                // get the longest pause
                try
                {
                    // With no PAUSE entries, Max throws InvalidOperationException and the catch
                    // uses the total pause time instead.
                    longestPause = TimeSpan.FromMilliseconds(CompressionOverViewData.FindAll(xx => xx.Item1 == CompressionType.PAUSE.ToString()).Max(x => x.Item2));
                }
                catch
                {
                    longestPause = totalTimePaused;
                }

                // get the number of pauses that are 10 seconds or longer
                try
                {
                    tenSecondPauseCount = CompressionOverViewData.FindAll(ex => ex.Item1 == CompressionType.PAUSE.ToString() && ex.Item2 >= 10000).Count();
                }
                catch { tenSecondPauseCount = 0; }

                // get the number of pauses that are 20 seconds or longer
                try
                {
                    twentySecondPauseCount = CompressionOverViewData.FindAll(sx => sx.Item1 == CompressionType.PAUSE.ToString() && sx.Item2 >= 20000).Count();
                }
                catch { twentySecondPauseCount = 0; }
                List<string> graphList = new List<string>();


                // The graph is rendered at 1000 × 500.
                graphList.Add(GenerateGraphAddress(compressionModel, 1000, 500));
                return graphList;
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Cleans the history before drawing, changing the passed list in place because
        /// filteredList and compression are the same object. When a PAUSED entry sits between two
        /// run entries of the same type, and the entry after it holds one compression at the
        /// pause's timestamp, that compression moves back into the run before the pause. For
        /// example, run(t0, 29), PAUSED(t1), run(t1, 1) becomes run(t0, 30), PAUSED(t1).
        /// </summary>
        private List<Tuple<DateTime, string, double>> filterHistoryCompressions(List<Tuple<DateTime, string, double>> compression)
        {

            List<Tuple<DateTime, string, double>> filteredList = compression;

            // The bounds keep inc - 1 and inc + 1 inside the list, so lists shorter than three
            // entries pass through this step unchanged.
            for (int inc = 1; inc < filteredList.Count - 1; inc++)
            {

                if (filteredList[inc].Item2.Contains("PAUSED") && filteredList[inc + 1].Item3 == 1
                    && filteredList[inc].Item1 == filteredList[inc + 1].Item1
                    && filteredList[inc + 1].Item2 == filteredList[inc - 1].Item2
                    && filteredList[inc + 1].Item2.Contains("RUN"))
                {

                    var sum = filteredList[inc + 1].Item3 + filteredList[inc - 1].Item3;
                    var runTime = filteredList[inc - 1].Item1;
                    var runType = compression[inc + 1].Item2;
                    filteredList[inc - 1] = new Tuple<DateTime, string, double>(runTime, runType, sum);
                    filteredList[inc + 1] = new Tuple<DateTime, string, double>(filteredList[inc].Item1, runType, 0);

                }

            }


            // Drops the run entries emptied above, along with any run that already had zero
            // compressions.
            filteredList.RemoveAll(a => a.Item2.Contains("RUN") && a.Item3 == 0);


            List<Tuple<DateTime, string, double>> mergedList = new List<Tuple<DateTime, string, double>>();
            List<int> errList = new List<int>();

            // A run is held here until a different run or a non-run entry arrives.
            // DateTime.MinValue means nothing is pending.
            DateTime lastRunTime = DateTime.MinValue;
            string lastType = "";
            double lastCompressCount = 0;

            foreach (Tuple<DateTime, string, double> item in filteredList)
            {

                if (!item.Item2.Contains("RUN"))
                {
                    if (lastRunTime == DateTime.MinValue)
                    {
                        mergedList.Add(item);
                    }
                    else
                    {
                        mergedList.Add(Tuple.Create(lastRunTime, lastType, lastCompressCount));
                        mergedList.Add(item);
                        lastRunTime = DateTime.MinValue;
                        lastType = "";
                        lastCompressCount = 0;
                    }
                    // Any pending run was written just before this entry, so FindLastIndex returns
                    // the run that ended at the error. The index is saved and the count is lowered
                    // after the loop.
                    if (item.Item2.Contains("ERROR"))
                    {
                        var errIndex = mergedList.FindLastIndex(dt => dt.Item2.Contains("RUN"));
                        if (errIndex >= 0)
                        {
                            errList.Add(errIndex);
                        }
                    }

                }
                else
                {
                    // Runs with the same timestamp and type are summed, so run(t5, 10) followed by
                    // run(t5, 5) gives one run(t5, 15).
                    if (item.Item1 == lastRunTime && item.Item2 == lastType)
                    {
                        lastRunTime = item.Item1;
                        lastType = item.Item2;
                        lastCompressCount = lastCompressCount + item.Item3;
                    }
                    else if (lastCompressCount == 0)
                    {
                        // A zero count means nothing is pending, because zero-count runs were
                        // removed above, so this run becomes the pending one.
                        lastRunTime = item.Item1;
                        lastType = item.Item2;
                        lastCompressCount = item.Item3;
                    }
                    else
                    {

                        mergedList.Add(Tuple.Create(lastRunTime, lastType, lastCompressCount));
                        lastRunTime = item.Item1;
                        lastType = item.Item2;
                        lastCompressCount = item.Item3;
                    }
                }

            }
            // A run still pending when the history ends is written out last.
            if (lastRunTime != DateTime.MinValue)
            {
                mergedList.Add(Tuple.Create(lastRunTime, lastType, lastCompressCount));
            }

            // Each error removes one compression from its run. Two errors after the same run
            // remove two.
            foreach (int item in errList)
            {
                if (item >= 0)
                {
                    var fixedCt = mergedList[item].Item3 - 1;
                    mergedList[item] = Tuple.Create(mergedList[item].Item1, mergedList[item].Item2, fixedCt);
                }
            }

            return mergedList;
        }

    }
}
