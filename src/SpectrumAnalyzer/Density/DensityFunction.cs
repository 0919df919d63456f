using System;

namespace SpectrumAnalyzer.Density
{
    /// <summary>
    /// Persistence view: a colour grid with one column per point and one row per axis unit (1 dB)
    /// below the top of the left axis. A cell's value is how often recent sweeps hit it, from 0
    /// to 1: each new reading fades its whole column by the escape factor coefficient and adds
    /// the rest to the cell it falls in, so a steady signal tends to 1 and old hits escape.
    /// </summary>
    public static class DensityFunction
    {
        public const int DensityDepth = 80;

        // Index i of the description goes with coefficient i; a smaller coefficient lets old
        // hits escape faster.
        public static readonly string[] DensityDescription = { "Fast", "Medium", "Slow" };
        public static readonly double[] EscapeFactorCoefficient = { 0.5, 0.8, 0.95 };

        public static object xDensityObject = null;
        public static object yDensityObject = null;
        public static object zDensityObject = null;
        private static double[] yDensity = new double[0];
        private static int DensityColumns = 0;

        /// <summary>
        /// Cell (row r, column c) is element r * columns + c, at x = c and z = left axis maximum
        /// minus r, e.g. an axis top of 0 puts row 0 at 0 and row 79 at -79.
        /// </summary>
        public static void Density_Parameter_Initialize(double _bottomAxisMaximum, double _leftAxisMaximum)
        {
            DensityColumns = Convert.ToInt32(_bottomAxisMaximum);
            double[] xDensityArray = new double[DensityColumns * DensityDepth];
            double[] zDensityArray = new double[DensityColumns * DensityDepth];
            for (int r = 0; r < DensityDepth; r++)
            {
                for (int c = 0; c < DensityColumns; c++)
                {
                    xDensityArray[r * DensityColumns + c] = c;
                    zDensityArray[r * DensityColumns + c] = _leftAxisMaximum - r;
                }
            }
            yDensity = new double[DensityColumns * DensityDepth];
            xDensityObject = xDensityArray;
            zDensityObject = zDensityArray;
            yDensityObject = yDensity.Clone();
        }

        /// <summary>
        /// _rawData is the reading relative to the top of the left axis (0 at the top, -10 ten
        /// units below it). A reading above the top or DensityDepth or more below it hits no cell,
        /// but its column still fades. _pointIndex: 0~_points-1.
        /// </summary>
        public static void Make_yDensity(double _rawData, int _pointIndex, long _points, double _escapeFactorCoefficient)
        {
            double depth = -_rawData;
            for (int r = 0; r < DensityDepth; r++)
            {
                yDensity[r * DensityColumns + _pointIndex] *= _escapeFactorCoefficient;
            }
            if (depth >= 0 && depth < DensityDepth)
            {
                yDensity[(int)depth * DensityColumns + _pointIndex] += 1d - _escapeFactorCoefficient;
            }
        }

        public static void Assign_to_yDensityObject()
        {
            yDensityObject = yDensity.Clone();
        }
    }
}
