/*
 * Prepares the x, y and z objects of a waterfall chart over a ring of 80 rows. After
 * Waterfall_Parameter_Initialize, the first sweep only finds the lowest reading. Each later sweep
 * fills one row of heights through Make_yWaterfall, and then Update_CurrentWaterfallIndex advances
 * the ring. Assign_to_WaterfallObject then publishes y and the z block for the current row.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SpectrumAnalyzer.Waterfall
{
    public class WaterfallFunction
    {
        public const int WaterfallDepth = 80;

        public static object xWaterfallObject = null;
        public static object yWaterfallObject = null;
        public static object zWaterfallObject = null;
        private static List<double> yWaterfall = new List<double>();
        private static int CurrentWaterfallIndex = 0;
        private static int WaterfallArrayLength = 0;
        private static IntPtr pZWaterfallObject = IntPtr.Zero;
        private static GCHandle hZWaterfallObject;

        private static double CutOffLevel = 0;

        private static bool CalculatingCutOffLevel = false;

        private static byte Get_zWaterfall_Initial_Value(byte _index)
        {
            return Convert.ToByte(WaterfallDepth - _index);
        }

        public static void Waterfall_Parameter_Initialize(double _bottomAxisMaximum)
        {
            // One cell per column in each of the 80 rows, plus one trailing cell; 100 columns give
            // 8001. yWaterfall and each z block have this length.
            WaterfallArrayLength = Convert.ToInt32(_bottomAxisMaximum * WaterfallDepth + 1);
            double[] xWaterfallArray = new double[WaterfallArrayLength];
            List<byte> zWaterfallArray = new List<byte>();

            yWaterfall.Clear();
            int yIndex = 0;
            for (byte a = 0; a < WaterfallDepth; a++)
            {
                for (int b = 0; b < _bottomAxisMaximum; b++)
                {
                    xWaterfallArray[yIndex] = b;
                    yWaterfall.Add(0);
                    yIndex++;
                }
            }
            yWaterfall.Add(0);

            // Each z block starts its rows at 80 minus the block number, counts up with wrap to 0,
            // and ends with an extra 80; block 2 runs 78, 79, 0, 1 … 77.
            for (byte a = 0; a < WaterfallDepth; a++)
            {
                byte number = Get_zWaterfall_Initial_Value(a);
                for (byte b = 0; b < WaterfallDepth; b++)
                {
                    for (int c = 0; c < _bottomAxisMaximum; c++)
                    {
                        zWaterfallArray.Add(number);
                    }
                    number++;
                    if (number >= WaterfallDepth)
                    {
                        number = 0;
                    }
                }
                zWaterfallArray.Add(WaterfallDepth);
            }

            xWaterfallObject = xWaterfallArray;

            // Pinning keeps the address fixed for the pointer copy in Assign_to_WaterfallObject; a
            // handle from an earlier call is freed first.
            if (hZWaterfallObject.IsAllocated)
            {
                hZWaterfallObject.Free();
            }
            hZWaterfallObject = GCHandle.Alloc(zWaterfallArray.ToArray(), GCHandleType.Pinned);
            pZWaterfallObject = hZWaterfallObject.AddrOfPinnedObject();

            CurrentWaterfallIndex = 0;

            // Starting from the largest double, the calibration sweep lowers CutOffLevel to the
            // trace minimum instead of writing heights.
            CutOffLevel = 0;
            CalculatingCutOffLevel = true;
            CutOffLevel = double.MaxValue;
        }

        //_pointIndex: 0~_dataArrayLength-1
        public static void Make_yWaterfall(double _rawData, int _pointIndex, long _points)
        {
            if (!CalculatingCutOffLevel)
            {
                // Height is 1 + (reading − CutOffLevel) / 80, floored at 0.01. With a minimum of
                // −100, CutOffLevel is −20, so a reading of −20 gives 1 and −60 gives 0.5.
                double belowCutOff = -_rawData + CutOffLevel;
                double relativeLevel = 0d - belowCutOff;
                double scaledLevel = relativeLevel / 80;
                double height = 1d + scaledLevel;
                if (height < 0.01)
                {
                    height = 0.01;
                }
                yWaterfall[Convert.ToInt32(CurrentWaterfallIndex * _points + _pointIndex)] = height;
            }
            else
            {
                if (_rawData < CutOffLevel)
                {
                    CutOffLevel = _rawData;
                }
            }
        }

        public static void Update_CurrentWaterfallIndex()
        {
            // During calibration the row stays put; ending calibration raises CutOffLevel to 80
            // above the minimum.
            if (!CalculatingCutOffLevel)
            {
                CurrentWaterfallIndex++;
                if (CurrentWaterfallIndex >= WaterfallDepth)
                {
                    CurrentWaterfallIndex = 0;
                }
            }
            else
            {
                CalculatingCutOffLevel = false;
                CutOffLevel += 80;
            }
        }

        public static void Assign_to_WaterfallObject()
        {
            byte[] zWaterfallArray = new byte[WaterfallArrayLength];
            // Copies block number CurrentWaterfallIndex, so the z pattern shown follows the ring
            // position.
            Marshal.Copy(pZWaterfallObject + (CurrentWaterfallIndex * WaterfallArrayLength), zWaterfallArray, 0, WaterfallArrayLength);

            yWaterfallObject = yWaterfall.ToArray();
            zWaterfallObject = zWaterfallArray;
        }

        public static void Make_Left_Axis_Labels(ulong _sweepTime, ref string[] _leftAxisLabels, ref string _unit)
        {
            // Splits the time of all 80 rows into label-count-minus-one integer parts, so at least
            // two labels are needed. Labels count down from the top, and the last one reads 0.
            ulong totalTime = _sweepTime * WaterfallDepth;
            _unit = Unit.UnitConversion.ReturnPerfertUnit(CustomizeButtons.SecondFunctionButtonInfo.Unit.Time, totalTime);

            double timePerLineIndex = Unit.UnitConversion.ReturnValueWithUnit(totalTime / Convert.ToUInt64(_leftAxisLabels.Length - 1), _unit);

            for (int a = 0; a < _leftAxisLabels.Length; a++)
            {
                _leftAxisLabels[a] = (timePerLineIndex * (_leftAxisLabels.Length - 1 - a)).ToString("0.###");
            }
        }
    }
}
