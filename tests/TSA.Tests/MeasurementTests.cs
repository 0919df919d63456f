/*
 * Exercises the measurement helpers directly on small hand-made traces, with no dongle or form
 * involved. Each case builds an info object, feeds it a trace, and checks the numbers the static
 * function leaves in it: channel powers, interpolated limit lines, reference-line capture and its
 * file round trip, density grid cells, occupied-bandwidth edges, and marker and peak positions.
 * The density case relies on DensityFunction's static state, so its initialize call comes before
 * any Make_yDensity. The limit-line and reference-line cases write temporary files and delete them
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SpectrumAnalyzer.ChannelPower;
using SpectrumAnalyzer.Density;
using SpectrumAnalyzer.LimitLine;
using SpectrumAnalyzer.Marker;
using SpectrumAnalyzer.OccupiedBandwidth;
using SpectrumAnalyzer.ReferenceLine;
using Xunit;

namespace TSA.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void ChannelPower_SumsLinearPowerPerChannelLessRbwFactor()
        {
            // Coordinate is read as start/end index pairs with both ends included. Pair (0,2) sums
            // points 0–2: three -10 dBm values of 0.1 mW each, 0.3 mW. Pair (3,4) sums 1 + 1 = 2
            // mW. The first expected values show that a new info object's RBW factor takes nothing
            // off.
            ChannelPowerInfo cp = new ChannelPowerInfo(new DongleParameter.TSADongleInfo());
            cp.Coordinate.AddRange(new[] { 0, 2, 3, 4 });
            double[] trace = { -10, -10, -10, 0, 0 };

            ChannelPowerFunction.Calculate_ChannelPower(cp, trace);
            Assert.Equal(2, cp.Value.Count);
            Assert.Equal(10 * Math.Log10(0.3), cp.Value[0], 6);
            Assert.Equal(10 * Math.Log10(2), cp.Value[1], 6);

            // RBW 30 kHz at a 3 kHz step counts each point 10 times: 10 dB less.
            cp.rbwFactor = ChannelPowerFunction.Return_RBW_Factor(30000, 3000);
            // Recalculating replaces Value rather than appending to it; otherwise Value[0] would
            // still hold the first result.
            ChannelPowerFunction.Calculate_ChannelPower(cp, trace);
            Assert.Equal(10 * Math.Log10(0.3) - 10, cp.Value[0], 6);
        }

        [Fact]
        public void ChannelPower_IsValidOnlyWhenSpanIsChannelCountTimesChannelBandwidth()
        {
            ChannelPowerInfo cp = new ChannelPowerInfo(new DongleParameter.TSADongleInfo());
            cp.Enable = true;
            cp.ChannelNumber = 3;
            cp.ChannelBandWidth = 1000000;
            cp.SignalBandWidth = 800000;
            // Three channels of 1 MHz fill a 3 MHz span exactly. A 2 MHz span does not match. A
            // signal bandwidth equal to the channel bandwidth is rejected even when the span is
            // right.
            Assert.True(ChannelPowerFunction.IsChannelPowerValid(3000000, cp));
            Assert.False(ChannelPowerFunction.IsChannelPowerValid(2000000, cp));
            cp.SignalBandWidth = 1000000;
            Assert.False(ChannelPowerFunction.IsChannelPowerValid(3000000, cp));
        }

        [Fact]
        public void LimitLine_FileIsSpreadOverThePointsAndCheckedPerDetectorMode()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "-20\n-40\n");
            LimitLineInfo limit = new LimitLineInfo();

            // The two file values become the ends, and the points between are filled in a straight
            // line: -20 to -40 over 5 points in steps of 5. Both arrays are passed by ref because
            // the loader fills them.
            Assert.True(LimitLineFunction.Make_LimitLine_Array_From_File(file, ref limit.LimitLineUpperLimitSourceArray, ref limit.LimitLineUpperLimitDestinationArray, 5));
            // One limit per point: a reading of -30 fails at point 3 (-35) but not at point 1.
            Assert.Equal(new double[] { -20, -25, -30, -35, -40 }, limit.LimitLineUpperLimitDestinationArray);

            limit.Enable = true;
            limit.LimitLineUpperLimitEnable = true;
            limit.DetectorMode = 1;
            Assert.True(LimitLineFunction.IsLimitLineValid(limit));
            // Mode 2 also needs a loaded lower line.
            limit.DetectorMode = 2;
            Assert.False(LimitLineFunction.IsLimitLineValid(limit));

            File.WriteAllText(file, "-20\nabc\n");
            // A line that is not a number makes the whole load fail, and the destination is left
            // as an empty array, not null.
            Assert.False(LimitLineFunction.Make_LimitLine_Array_From_File(file, ref limit.LimitLineLowerLimitSourceArray, ref limit.LimitLineLowerLimitDestinationArray, 5));
            Assert.Empty(limit.LimitLineLowerLimitDestinationArray);
            File.Delete(file);
        }

        [Fact]
        public void ReferenceLine_CaptureCopiesTheSweepAndItsFileLoadsAsALimitLine()
        {
            ReferenceLineInfo reference = new ReferenceLineInfo(10);
            double[] trace = { -50.25, -20, -75.125, 0, 0, 0 };
            // Only the first 3 trace points are copied, and DataArray takes that length rather
            // than the 10 given to the constructor.
            ReferenceLineFunction.Update_ReferenceLine_DataArray(ref reference, trace, 3);
            Assert.Equal(new double[] { -50.25, -20, -75.125 }, reference.DataArray);

            string file = Path.GetTempFileName();
            ReferenceLineFunction.Save_ReferenceLine_To_File(file, reference);
            double[] source = null, destination = null;
            // The saved file is read back by the limit-line loader, so the arrays may start null
            // because it allocates them. -50.25 and -75.125 are exact in binary, so an exact
            // comparison holds.
            Assert.True(LimitLineFunction.Make_LimitLine_Array_From_File(file, ref source, ref destination, 3));
            Assert.Equal(reference.DataArray, destination);
            File.Delete(file);
        }

        [Fact]
        public void Density_CountsRecentHitsPerCellAndLetsOldHitsEscape()
        {
            // 5 columns, left axis top at 0: row r is r units below the top.
            DensityFunction.Density_Parameter_Initialize(5, 0);
            for (int sweep = 0; sweep < 3; sweep++)
            {
                // The level -10.4 lands on row 10 with a stored level of -10, and column 2 gives
                // cell 10 * 5 + 2 = 52. With a factor of 0.5 that cell goes 0.5, 0.75, 0.875 over
                // the three sweeps.
                DensityFunction.Make_yDensity(-10.4, 2, 5, 0.5);
            }
            // The results can be read through the object fields only after this copies them
            // across.
            DensityFunction.Assign_to_yDensityObject();
            double[] y = (double[])DensityFunction.yDensityObject;
            Assert.Equal(1 - 0.125, y[10 * 5 + 2], 9);
            Assert.Equal(-10, ((double[])DensityFunction.zDensityObject)[10 * 5 + 2]);
            Assert.Equal(2, ((double[])DensityFunction.xDensityObject)[10 * 5 + 2]);

            // A hit at -20 halves the old cell to 0.4375 and gives cell 20 * 5 + 2 the value 0.5.
            // A cell that was never hit stays 0.
            DensityFunction.Make_yDensity(-20, 2, 5, 0.5);
            DensityFunction.Assign_to_yDensityObject();
            y = (double[])DensityFunction.yDensityObject;
            Assert.Equal(0.4375, y[10 * 5 + 2], 9);
            Assert.Equal(0.5, y[20 * 5 + 2], 9);
            Assert.Equal(0, y[10 * 5 + 1]);
        }

        [Fact]
        public void OccupiedBandwidth_EdgesEncloseTheRatioOfPower()
        {
            OccupiedBandwidthInfo obw = new OccupiedBandwidthInfo();
            // Points must match the trace length. A 0 dBm point carries 1 mW and a -100 dBm point
            // 1e-10 mW, so nearly all of the 3 mW total sits in points 4–6. Coordinate holds the
            // left and right edge indices.
            obw.Points = 11;
            double[] trace = { -100, -100, -100, -100, 0, 0, 0, -100, -100, -100, -100 };
            OccupiedBandwidthFunction.Calculate_OccupiedBandwidth(obw, trace);
            // Half the power is passed at point 5; the window starts one point earlier and widens
            // both ways until 70 % is inside.
            Assert.Equal(new[] { 2, 6 }, obw.Coordinate);
        }

        [Fact]
        public void Markers_SnapToTheNextPointAndPeakSearchStepsToTheNearestPeak()
        {
            MarkerInfo[] markers = { new MarkerInfo("Marker1"), new MarkerInfo("Marker2") };
            markers[0].Enable = true;
            markers[0].Value = 150;
            markers[1].ValueIndex = 3;
            // The enabled marker at 150 moves to index 1, whose frequency of 200 is the next one
            // above it. The disabled marker goes back to index 0 whatever its old index was.
            MarkFunction.Reset_Markers(markers, new ulong[] { 100, 200, 300 });
            Assert.Equal(1, markers[0].ValueIndex);
            Assert.Equal(0, markers[1].ValueIndex);

            double[] data = { -80, -30, -80, -10, -80, -50, -80, -79, -80 };
            // Local maxima sit at points 1, 3, 5 and 7. The list is ordered by level with the
            // highest first, and Item1 is the point index.
            List<Tuple<int, double>> peaks = MarkFunction.Make_Peak_List(data, data.Length, 0.3);
            // Threshold -79 + (69 * 0.3) = -58.3 drops the peak of -79 at point 7.
            Assert.Equal(new[] { 3, 1, 5 }, peaks.ConvertAll(p => p.Item1));
            // Index 0 picks the highest peak. With true the search steps to the nearest peak left
            // of point 3, and with false to the nearest one on its right. From point 5 nothing
            // lies further right, so the result stays 5.
            Assert.Equal(3, MarkFunction.Get_Peak_Item1(peaks, 0));
            Assert.Equal(1, MarkFunction.Get_Peak_Item1(peaks, true, 3));
            Assert.Equal(5, MarkFunction.Get_Peak_Item1(peaks, false, 3));
            Assert.Equal(5, MarkFunction.Get_Peak_Item1(peaks, false, 5));
            // A flat trace, such as one not yet swept, has its first point as the peak.
            Assert.Equal(0, MarkFunction.Get_Peak_Item1(MarkFunction.Make_Peak_List(new double[7], 7, 0.3), 0));
        }
    }
}
