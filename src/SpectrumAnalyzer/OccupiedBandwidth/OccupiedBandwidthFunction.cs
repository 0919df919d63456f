/*
 * Finds the span of points, grown evenly outward from near the power midpoint, that holds a set
 * percentage of a trace's total power. OccupiedBandwidth_Initialize must run first: it fixes the
 * point count, the RBW factor subtracted from every reading, and a full-width default.
 * Calculate_OccupiedBandwidth then writes the left and right point indexes into Coordinate.
 */
using DongleParameter;
using Modulation;
using System;

namespace SpectrumAnalyzer.OccupiedBandwidth
{
    public class OccupiedBandwidthInfo
    {
        public bool Enable;
        public int SeriesIndex;
        /// <summary>
        /// Percentage of total power the span must hold; it is divided by 100 when used.
        /// </summary>
        public double Ratio;
        public UInt16 Points;
        public int[] Coordinate;
        public double RBWFactor;

        public OccupiedBandwidthInfo()
        {
            Enable = false;
            SeriesIndex = 0;
            Ratio = 70;
            Points = 0;
            RBWFactor = 0;
            Coordinate = new int[2];
            Coordinate[0] = 0;
            Coordinate[1] = 0;
        }
    }
    public class OccupiedBandwidthFunction
    {
        public static OccupiedBandwidthInfo OccupiedBandwidth = new OccupiedBandwidthInfo();

        public static void OccupiedBandwidth_Initialize(OccupiedBandwidthInfo _OccupiedBandwidth, TSADongleInfo _TSADongle)
        {
            // Disabled settings are left untouched.
            if (_OccupiedBandwidth.Enable)
            {
                _OccupiedBandwidth.Points = DongleParameter.TSA.Return_Point_Amount(_TSADongle);

                double rbw = 0.0D;
                double step = 0.0D;
                // Each product supplies RBW and step its own way; any other product leaves both at
                // zero for Return_RBW_Factor.
                if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)ProductNameIndex.TSA2012])
                {
                    rbw = TSA2012.Return_RBW_Value(TSA2012.Return_RBW_Index(_TSADongle), true);
                    step = _TSADongle.TSA2012Para.Step;
                }
                else if (Model.Return_Product_Name(_TSADongle.USBDongleInfo.SerialNumber) == Model.ProductName[(int)ProductNameIndex.VSA2017])
                {
                    rbw = _TSADongle.VSA2017Para.RBW;
                    step = Convert.ToDouble(_TSADongle.VSA2017Para.SpanFrequency) / (_OccupiedBandwidth.Points - 1);
                }
                _OccupiedBandwidth.RBWFactor = ChannelPower.ChannelPowerFunction.Return_RBW_Factor(rbw, step);

                // Until a calculation runs, the result covers every point.
                _OccupiedBandwidth.Coordinate[0] = 0;
                _OccupiedBandwidth.Coordinate[1] = _OccupiedBandwidth.Points - 1;
            }
        }

        /// <summary>
        /// Reads the first Points entries of _rawData, so the array must hold at least that many.
        /// </summary>
        public static void Calculate_OccupiedBandwidth(OccupiedBandwidthInfo _OccupiedBandwidth, double[] _rawData)
        {
            //First, get the total power.
            double total_power = 0;
            for (int a = 0; a < _OccupiedBandwidth.Points; a++)
            {
                // Treats each reading minus RBWFactor as decibels and converts it to linear power
                // before summing, so −10 becomes 0.1 and −20 becomes 0.01.
                total_power += Math.Pow(10, (_rawData[a] - _OccupiedBandwidth.RBWFactor) / 10);
            }
            //Second, get middle point
            double new_power = 0;
            int middle_point = 0;
            // The first point whose running sum passes half the total is taken, then moved back
            // one when it is above 0.
            for (int a = 0; a < _OccupiedBandwidth.Points; a++)
            {
                new_power += Math.Pow(10, (_rawData[a] - _OccupiedBandwidth.RBWFactor) / 10);
                if (new_power > (total_power / 2))
                {
                    middle_point = a;
                    break;
                }
            }
            if (middle_point > 0)
            {
                middle_point--;
            }
            //Third, widen around the middle point until the ratio of power is reached
            bool running = true;
            // With Ratio 70 and a total of 100, growth stops once the counted power reaches 70.
            double occupied_power = total_power * _OccupiedBandwidth.Ratio / 100;
            double statistics_power = Math.Pow(10, (_rawData[middle_point] - _OccupiedBandwidth.RBWFactor) / 10);
            int left_point = middle_point;
            int right_point = middle_point;
            do
            {
                if (statistics_power < occupied_power)
                {
                    // Each round moves both edges out by one. An edge already at the end is
                    // clamped and not counted again, so the other side grows alone. The loop also
                    // ends once both edges reach the ends.
                    if (right_point < _OccupiedBandwidth.Points - 1 || left_point > 0)
                    {
                        left_point--;
                        right_point++;

                        if (left_point < 0)
                        {
                            left_point = 0;
                        }
                        else
                        {
                            statistics_power += Math.Pow(10, (_rawData[left_point] - _OccupiedBandwidth.RBWFactor) / 10);
                        }
                        if (right_point >= _OccupiedBandwidth.Points)
                        {
                            right_point = _OccupiedBandwidth.Points - 1;
                        }
                        else
                        {
                            statistics_power += Math.Pow(10, (_rawData[right_point] - _OccupiedBandwidth.RBWFactor) / 10);
                        }
                    }
                    else
                    {
                        running = false;
                    }
                }
                else
                {
                    running = false;
                }
            } while (running);
            _OccupiedBandwidth.Coordinate[0] = left_point;
            _OccupiedBandwidth.Coordinate[1] = right_point;
        }
    }
}
