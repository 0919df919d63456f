/*
 * Keeps every VSA2017 setting as a public value-type field: the ptl-prefixed ones, bandwidth
 * choices, frequency range, amplitude and unit, demodulation and offsets. The empty constructor
 * leaves all of them at their defaults, and Clone gives a caller an independent copy to change.
 */
using System;

namespace DongleParameter
{
    public class VSA2017ParameterInfo
    {
        public UInt64 ptlFrequency;
        public UInt64 ptlStepFrequency;
        public UInt16 ptlPoints;
        public UInt16 ptlMode;
        public UInt32 ptlMainPeriod;
        public UInt16 ptlADCTrgoPrescaler;
        public UInt16 ptlADCTrgoPeriod;
        public UInt16 ptlSampleBufferSize;
        public UInt16 ptlTxPoints;
        public byte ptlCICLoopCount;
        public byte ptlCICDelayCount;
        public byte ptlCICShiftCount;
        public byte ptlRBWTableIndex;
        public byte ptlVBWTableIndex;
        public byte ptlAttn;
        public bool ptlSetAmplitudePin;
        public byte ptlVGCPara;
        public UInt32 ptlDDSVariable;
        public UInt32 ptlDDSIncrement;
        public UInt16 ptlDDSNumber;
        public byte ptlMax2112XTALDividerRegister;
        public byte ptlMax2112LowpassFilterRegister;
        public byte ptlMax2112ControlRegister;
        public UInt16 ptlPllDelayPeriod;
        public UInt16 ptlSampleIndex;
        public UInt16 DetectorType;
        public bool TriggerIsOn;

        public bool AutoRBWOfPLL;
        public bool AutoRBWOfFFT;
        public bool AutoVBW;

        public int RBWIndexOfPLL;
        public double RBWWindowParameterOfFFT;
        public int VBWIndex;
        /// <summary>
        /// Occupied-bandwidth setup uses this as-is as the resolution bandwidth, while the TSA2012
        /// path looks its value up from an index.
        /// </summary>
        public double RBW;
        public UInt32 VBW;

        public UInt64 StartFrequency;
        public UInt64 CenterFrequency;
        /// <summary>
        /// Divided by one less than the point count to get the step between points for occupied
        /// bandwidth; a span of 1,000,000 over 101 points gives a step of 10,000.
        /// </summary>
        public UInt64 SpanFrequency;
        public bool CenterFrequencyIsKey;
        public bool SetSpanWithCenterFrequency;
        public bool ReverseFrequencyOfFFT;

        public double Amplitude;
        public int AmplitudeUnitIndex;
        public double AntennaFactor;
        public double AdditionalValueForUnit;
        public double ReferenceValue;
        public int DongleWorkingMode;

        public byte DemodulationMode;
        public byte CurrentChartIndexOfDemodulation;
        public double SamplesDividedBySymbol;
        public UInt64 SymbolRate;
        public UInt32 FramePeriod;
        public bool AutoPhaseShift;
        public double ShiftPhase;
        public int SymbolDisplayNumberOfDigitalDemodulation;

        public int DensityEscapeFactorCoefficientIndex;

        public int FrequencyOffset;
        public double AmplitudeOffset;
        public bool ExternalIQ;

        public byte ScanMode;
        /// <summary>
        /// Every field starts at zero, false or its type's default.
        /// </summary>
        public VSA2017ParameterInfo()
        {

        }

        /// <summary>
        /// A copy of every setting; all fields are values, so nothing is shared.
        /// </summary>
        public VSA2017ParameterInfo Clone()
        {
            return (VSA2017ParameterInfo)MemberwiseClone();
        }
    }
}
