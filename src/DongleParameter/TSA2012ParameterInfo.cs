
/*
 * Holds one set of sweep settings as public fields. The empty constructor leaves every field at
 * its default, and the other constructor fills nine of them. Neither constructor sets Run,
 * ScanMode or DensityEscapeFactorCoefficientIndex.
 */
namespace DongleParameter
{
    public class TSA2012ParameterInfo
    {
        public uint StartFrequency;
        /// <summary>
        /// Occupied-bandwidth setup for this product reads this directly as the spacing between
        /// points.
        /// </summary>
        public uint Step;
        public uint ResolutionBandWidth;
        public uint Points;
        public int Amplitude;
        public uint SweepTime;
        public bool ExternalAttenuator;
        public int AmplitudeUnitIndex;
        public double AntennaFactor;

        public int DensityEscapeFactorCoefficientIndex;

        public bool Run;
        public byte ScanMode;
        public TSA2012ParameterInfo()
        {

        }
        public TSA2012ParameterInfo(uint _StartFrequency, uint _Step, uint _ResolutionBandWidth, uint _Points,
            int _Amplitude, uint _SweepTime, bool _ExternalAttenuator, int _AmplitudeUnitIndex, double _AntennaFactor)
        {
            StartFrequency = _StartFrequency;
            Step = _Step;
            ResolutionBandWidth = _ResolutionBandWidth;
            Points = _Points;
            Amplitude = _Amplitude;
            SweepTime = _SweepTime;
            ExternalAttenuator = _ExternalAttenuator;
            AmplitudeUnitIndex = _AmplitudeUnitIndex;
            AntennaFactor = _AntennaFactor;
        }
    }
}
