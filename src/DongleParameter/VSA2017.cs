using DeviceManagement;
using System;

namespace DongleParameter
{
    /// <summary>
    /// Rules of the VSA2017 model. Frequencies are in Hz and times in microseconds. The user
    /// settings (start, centre, span, RBW, VBW, reference level, demodulation) are turned here into
    /// the ptl register values the command packet carries.
    ///
    /// Spans above FFTSpanMaxValue are swept point by point (PLL mode, the dongle sends one power
    /// value per point). Smaller spans and every demodulation capture IQ samples tuned to the start
    /// frequency (FFT mode). Without demodulation FFT bin 0 is the start frequency and the first
    /// FFTDisplayPoints bins of an FFTCaculationPoints FFT cover the span, so the sample rate is
    /// span × FFTCaculationPoints / (FFTDisplayPoints - 1); in demodulation it equals the span.
    ///
    /// ptlMode: bit 15 run, bits 14-12 detector (DetectorType), bit 11 trigger, bits 10-9 data
    /// (0x0200 PLL power points, 0x0400 IQ samples), bit 8 external IQ input.
    /// The IQ sample rate is 72 MHz / ((ptlADCTrgoPrescaler + 1) × (ptlADCTrgoPeriod + 1)) /
    /// ptlCICLoopCount × ptlDDSIncrement / 2^32; ptlDDSNumber samples are taken per capture.
    /// </summary>
    public static class VSA2017
    {
        public enum DemodulationMode : byte
        {
            Null = 0,
            AM,
            FM,
            PM,
            MSK,
            GMSK,
            BPSK,
            QPSK,
            _8PSK
        }

        /// <summary>
        /// Values of VSA2017ParameterInfo.DemodulationMode compared as bytes.
        /// </summary>
        public static class DemodulationModeType
        {
            public const byte Off = (byte)DemodulationMode.Null;
        }

        /// <summary>
        /// Detector codes in bits 14-12 of DetectorType and ptlMode. The names are the detector
        /// buttons' descriptions, in button order.
        /// </summary>
        public enum DetectorType : ushort
        {
            Sample = 1,
            Average,
            Max,
            Min,
            Normal
        }

        /// <summary>
        /// PLL sweeps point by point; FFT captures IQ samples.
        /// </summary>
        public enum DongleWorkingMode
        {
            PLL = 0,
            FFT = 1
        }

        /// <summary>
        /// Which frequency stays put when the others are derived from it.
        /// </summary>
        public enum UpdatedFrequencyType
        {
            CenterFreq,
            StartFreq
        }

        #region Constants and tables

        public const ulong FullSpanFrequencyMinValue = 1000000;
        public const ulong FrequencyMaxValue = 6000000000;
        private const ulong SpanMinValue = 1000;
        private const ulong FFTSpanMaxValue = 1000000;

        /// <summary>
        /// The frequency list keeps frequencies multiplied by this, so fractions of a Hz survive.
        /// </summary>
        public const ulong FrequencyResolutionRatio = 1000;

        public const ushort PointsMaxValue = 4001;
        public const int FFTCaculationPoints = 2048;
        public const ushort FFTDisplayPoints = 1001;
        private const ushort PLLPointsMinValue = 401;
        private const ushort PLLAutoPointsMaxValue = 1001;

        private const double TimerClock = 72000000;
        private const double ADCSampleRateMaxValue = 2400000;
        private const int CICStages = 3;
        private const ushort PLLDelayPeriod = 100;
        private const uint PointOverheadPeriod = 10;
        private const uint FrameOverheadPeriod = 1000;
        private const ushort SampleBufferMinSize = 64;
        private const ushort SampleBufferMaxSize = 32768;

        /// <summary>
        /// RBW filters of PLL mode in Hz; the index is ptlRBWTableIndex.
        /// </summary>
        public static readonly uint[] PLLRBW = { 1000, 3000, 10000, 30000, 100000, 300000, 1000000 };
        private static readonly uint[] VBWRatio = { 1, 3, 10, 30, 100 };

        /// <summary>
        /// VBW choices in Hz: row = PLL RBW index, column = ptlVBWTableIndex - VBWTableIndexOffset.
        /// ptlVBWTableIndex 0 switches the video filter off.
        /// </summary>
        public static readonly uint[,] VBW = Make_VBW_Table();
        public const byte VBWTableIndexOffset = 1;

        /// <summary>
        /// RBW in Hz of FFT window parameters 1, 2, ... at the current sample rate; refreshed by
        /// Set_RBW in FFT mode.
        /// </summary>
        public static double[] FFTRBW = new double[5];
        public const double DefaultRBWWindowParameterOfFFT = 3;

        public const ulong DefaultSampleRateOfAnalogDemodulation = 200000;
        public const double DefaultSamplesDividedBySymbolOfAnalogDemodulation = 1;
        public const ulong DefaultSampleRateOfDigitalDemodulation = 100000;
        public const double DefaultSamplesDividedBySymbolOfDigitalDemodulation = 8;
        /// <summary>
        /// Lowest and highest sample rate of analog demodulation.
        /// </summary>
        public static readonly ulong[] SampleRateOfAnalogDemodulation = { 10000, 2000000 };
        private const uint DefaultFramePeriod = 100000;
        private const int DefaultSymbolDisplayNumber = 100;
        /// <summary>
        /// Samples across the 10 divisions of the analog demodulation time axis.
        /// </summary>
        private const int AnalogDisplaySamples = FFTDisplayPoints - 1;

        private const double AmplitudeMinValue = -100;
        private const double AmplitudeMaxValue = 20;
        private const double MixerMaxLevel = -10;
        private const double PreampOnLevel = -40;
        private const double PreampGain = 20;
        private const double DetectorFullScaleLevel = -10;
        private const double AttenuatorMaxValue = 30;
        private const double VGCMaxValue = 63;
        private const double RawLevelOffset = 100;

        public static readonly string[] IQModeDescription = { "Internal IQ", "External IQ" };
        public const byte Max2112LPFMinValue = 12;
        private const byte Max2112LPFMaxValue = 255;
        public const byte Max2112LPFDefaultValue = Max2112LPFMinValue;
        /// <summary>
        /// Lowest and highest crystal divider.
        /// </summary>
        public static readonly byte[] XTALDividerValue = { 1, 8 };

        private const ushort DetectorMask = 0x7000;
        private const int DetectorShift = 12;
        private const ushort TriggerBit = 0x0800;
        private const ushort DataModeMask = 0x0600;
        private const ushort PLLDataMode = 0x0200;
        private const ushort IQDataMode = 0x0400;
        private const ushort ExternalIQBit = 0x0100;

        private static uint[,] Make_VBW_Table()
        {
            uint[,] table = new uint[PLLRBW.Length, VBWRatio.Length];
            for (int i = 0; i < PLLRBW.Length; i++)
                for (int j = 0; j < VBWRatio.Length; j++)
                    table[i, j] = PLLRBW[i] / VBWRatio[j];
            return table;
        }

        #endregion

        #region Frequency

        /// <summary>
        /// Keeps the span between SpanMinValue and the whole range.
        /// </summary>
        public static void Update_Span(ref TSADongleInfo _TSADongle)
        {
            _TSADongle.VSA2017Para.SpanFrequency = Math.Min(Math.Max(_TSADongle.VSA2017Para.SpanFrequency, SpanMinValue), FrequencyMaxValue - FullSpanFrequencyMinValue);
        }

        /// <summary>
        /// Derives start or centre from the other one and the span, keeping the sweep inside
        /// FullSpanFrequencyMinValue..FrequencyMaxValue (the kept value moves when it must), then
        /// sets the working mode and every register of the new sweep. In demodulation the span is
        /// the symbol rate times the samples per symbol.
        /// </summary>
        public static void Set_Parameter_from_Frequency(ref TSADongleInfo _TSADongle, UpdatedFrequencyType _UpdatedFrequencyType)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;

            if (para.DemodulationMode != DemodulationModeType.Off)
                para.SpanFrequency = Convert.ToUInt64(para.SymbolRate * para.SamplesDividedBySymbol);
            Update_Span(ref _TSADongle);

            ulong half = para.SpanFrequency / 2;
            if (_UpdatedFrequencyType == UpdatedFrequencyType.CenterFreq)
            {
                para.CenterFrequency = Math.Min(Math.Max(para.CenterFrequency, FullSpanFrequencyMinValue + half), FrequencyMaxValue - (para.SpanFrequency - half));
                para.StartFrequency = para.CenterFrequency - half;
            }
            else
            {
                para.StartFrequency = Math.Min(Math.Max(para.StartFrequency, FullSpanFrequencyMinValue), FrequencyMaxValue - para.SpanFrequency);
                para.CenterFrequency = para.StartFrequency + half;
            }

            bool pll = para.DemodulationMode == DemodulationModeType.Off && para.SpanFrequency > FFTSpanMaxValue;
            para.DongleWorkingMode = (int)(pll ? DongleWorkingMode.PLL : DongleWorkingMode.FFT);
            para.ptlFrequency = para.StartFrequency;
            para.ptlMode = Return_Final_Mode(para.ptlMode, para.DetectorType, pll ? PLLDataMode : IQDataMode, para.ExternalIQ);

            if (para.AutoRBWOfPLL)
                Set_PLL_RBW(ref _TSADongle);
            else
                Set_RBW(ref _TSADongle);
            Set_VBW(ref _TSADongle);
        }

        public static UpdatedFrequencyType Return_Updated_Frequency_Type(TSADongleInfo _TSADongle)
        {
            return _TSADongle.VSA2017Para.SetSpanWithCenterFrequency ? UpdatedFrequencyType.CenterFreq : UpdatedFrequencyType.StartFreq;
        }

        /// <summary>
        /// AM and FM are tuned by their centre frequency; PM and the digital modes capture from
        /// the start frequency, which is put on the carrier when the mode is chosen.
        /// </summary>
        public static bool FrequencyOfDigitalDemodulationIsCenterFrequency(TSADongleInfo _TSADongle)
        {
            return _TSADongle.VSA2017Para.DemodulationMode == (byte)DemodulationMode.AM
                || _TSADongle.VSA2017Para.DemodulationMode == (byte)DemodulationMode.FM;
        }

        #endregion

        #region Working mode, points and timing

        public static DongleWorkingMode Get_Dongle_Working_Mode(TSADongleInfo _TSADongle)
        {
            return (DongleWorkingMode)_TSADongle.VSA2017Para.DongleWorkingMode;
        }

        /// <summary>
        /// Points of one displayed trace.
        /// </summary>
        public static int Get_Points(TSADongleInfo _TSADongle)
        {
            if (Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL)
                return _TSADongle.VSA2017Para.ptlPoints;
            return FFTDisplayPoints;
        }

        /// <summary>
        /// Time of one trace in µs: every PLL point takes one main period, an IQ capture takes one.
        /// </summary>
        public static ulong Get_Sweep_Time(TSADongleInfo _TSADongle)
        {
            if (Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL)
                return (ulong)_TSADongle.VSA2017Para.ptlMainPeriod * _TSADongle.VSA2017Para.ptlPoints;
            return _TSADongle.VSA2017Para.ptlMainPeriod;
        }

        /// <summary>
        /// Main period in µs that gives the requested sweep time (µs).
        /// </summary>
        public static uint Get_Main_Period(TSADongleInfo _TSADongle, double _SweepTime)
        {
            double period = _SweepTime;
            if (Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL)
                period = _SweepTime / _TSADongle.VSA2017Para.ptlPoints;
            return (uint)Math.Min(Math.Ceiling(Math.Max(period, 0)), uint.MaxValue);
        }

        /// <summary>
        /// Samples per PLL point grown with the main period, up to SampleBufferMaxSize.
        /// </summary>
        public static ushort Get_Sample_Buffer_Size(TSADongleInfo _TSADongle, double _Multiple)
        {
            return (ushort)Math.Min(Math.Round(_TSADongle.VSA2017Para.ptlSampleBufferSize * _Multiple), SampleBufferMaxSize);
        }

        public static bool CanModifySpanOrNot(TSADongleInfo _TSADongle)
        {
            return _TSADongle.VSA2017Para.DemodulationMode == DemodulationModeType.Off;
        }

        public static bool CanModifyMainPeriodOrNot(TSADongleInfo _TSADongle)
        {
            return _TSADongle.VSA2017Para.DemodulationMode == DemodulationModeType.Off;
        }

        /// <summary>
        /// The video filter exists only in PLL mode.
        /// </summary>
        public static bool CanModifyVBWOrNot(TSADongleInfo _TSADongle)
        {
            return Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL;
        }

        /// <summary>
        /// Every detector works on PLL points; IQ captures only sample.
        /// </summary>
        public static bool CanModifyDetectorTypeOrNot(TSADongleInfo _TSADongle, DetectorType _DetectorType)
        {
            return Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL || _DetectorType == DetectorType.Sample;
        }

        public static DetectorType Get_Detector_Type(TSADongleInfo _TSADongle)
        {
            return (DetectorType)((_TSADongle.VSA2017Para.DetectorType & DetectorMask) >> DetectorShift);
        }

        /// <summary>
        /// ptlMode with the run bit, trigger bit and low byte of _Mode, the detector code of
        /// _DetectorType, the data mode bits of _DataMode and the external IQ bit.
        /// </summary>
        public static ushort Return_Final_Mode(ushort _Mode, ushort _DetectorType, ushort _DataMode, bool _ExternalIQ)
        {
            int mode = _Mode & ~(DetectorMask | DataModeMask | ExternalIQBit);
            mode |= _DetectorType & DetectorMask;
            mode |= _DataMode & DataModeMask;
            if (_ExternalIQ)
                mode |= ExternalIQBit;
            return (ushort)mode;
        }

        #endregion

        #region RBW and VBW

        /// <summary>
        /// Auto PLL RBW: the narrowest filter that needs at most PLLAutoPointsMaxValue points for
        /// the span (points = 2 × span / RBW + 1), then the registers are refreshed.
        /// </summary>
        public static void Set_PLL_RBW(ref TSADongleInfo _TSADongle)
        {
            int index = PLLRBW.Length - 1;
            for (int i = 0; i < PLLRBW.Length; i++)
            {
                if (2.0 * _TSADongle.VSA2017Para.SpanFrequency / PLLRBW[i] + 1 <= PLLAutoPointsMaxValue)
                {
                    index = i;
                    break;
                }
            }
            Set_PLL_RBW(ref _TSADongle, index);
        }

        public static void Set_PLL_RBW(ref TSADongleInfo _TSADongle, int _RBWIndex)
        {
            _TSADongle.VSA2017Para.RBWIndexOfPLL = _RBWIndex;
            Set_RBW(ref _TSADongle);
        }

        /// <summary>
        /// Sets the RBW of the working mode and the registers that follow from it: points, step,
        /// sample rate, samples per capture, PLL delay and the shortest main period (which resets a
        /// longer sweep time), plus the trigger bit. In demodulation the main period is at least
        /// the frame period.
        /// </summary>
        public static void Set_RBW(ref TSADongleInfo _TSADongle)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;

            para.ptlMode = (ushort)((para.ptlMode & ~TriggerBit) | (para.TriggerIsOn ? TriggerBit : 0));
            para.ptlPllDelayPeriod = PLLDelayPeriod;
            para.ptlSampleIndex = 0;

            if (Get_Dongle_Working_Mode(_TSADongle) == DongleWorkingMode.PLL)
            {
                para.RBW = PLLRBW[para.RBWIndexOfPLL];
                para.ptlRBWTableIndex = (byte)para.RBWIndexOfPLL;

                double points = Math.Ceiling(2.0 * para.SpanFrequency / para.RBW) + 1;
                para.ptlPoints = (ushort)Math.Min(Math.Max(points, PLLPointsMinValue), PointsMaxValue);
                para.ptlTxPoints = para.ptlPoints;
                para.ptlStepFrequency = (ulong)Math.Round((double)para.SpanFrequency / (para.ptlPoints - 1));

                double adcRate = Set_Sample_Rate(para, ADCSampleRateMaxValue);
                para.ptlSampleBufferSize = (ushort)Math.Min(Math.Max(Math.Ceiling(2 * adcRate / para.RBW), SampleBufferMinSize), SampleBufferMaxSize);
                para.ptlDDSNumber = para.ptlSampleBufferSize;
                para.ptlMainPeriod = PLLDelayPeriod + (uint)Math.Ceiling(para.ptlSampleBufferSize * 1e6 / adcRate) + PointOverheadPeriod;
            }
            else
            {
                bool demodulation = para.DemodulationMode != DemodulationModeType.Off;
                bool digital = para.DemodulationMode >= (byte)DemodulationMode.MSK;

                // Digital demodulation captures the symbols on display, the rest one whole FFT.
                int samples = FFTCaculationPoints;
                if (digital)
                    samples = (int)Math.Min(Math.Max(Math.Ceiling(para.SymbolDisplayNumberOfDigitalDemodulation * para.SamplesDividedBySymbol), 1), FFTCaculationPoints);
                para.ptlPoints = (ushort)samples;
                para.ptlTxPoints = (ushort)samples;
                para.ptlStepFrequency = 0;

                double sampleRate = demodulation ? para.SpanFrequency : (double)para.SpanFrequency * FFTCaculationPoints / (FFTDisplayPoints - 1);
                sampleRate = Set_Sample_Rate(para, sampleRate);
                para.ptlSampleBufferSize = para.ptlTxPoints;
                para.ptlRBWTableIndex = 0;

                uint capture = (uint)Math.Ceiling(samples * 1e6 / sampleRate) + FrameOverheadPeriod;
                para.ptlMainPeriod = demodulation ? Math.Max(capture, para.FramePeriod) : capture;

                for (int i = 0; i < FFTRBW.Length; i++)
                    FFTRBW[i] = Return_FFT_RBW(i + 1, sampleRate);
                para.RBW = Return_FFT_RBW(para.RBWWindowParameterOfFFT, sampleRate);
            }
        }

        /// <summary>
        /// RBW of an FFT window in whole Hz: its equivalent noise bandwidth in bins times the bin
        /// width.
        /// </summary>
        private static double Return_FFT_RBW(double _WindowParameter, double _SampleRate)
        {
            double[] window = DSP.VSA2017.Make_FFT_FIR(_WindowParameter);
            double sum = 0, sumOfSquares = 0;
            for (int i = 0; i < FFTCaculationPoints; i++)
            {
                sum += window[i];
                sumOfSquares += window[i] * window[i];
            }
            return Math.Round(FFTCaculationPoints * sumOfSquares / (sum * sum) * _SampleRate / FFTCaculationPoints);
        }

        /// <summary>
        /// Sets the ADC trigger timer, CIC decimation and DDS resampler for an IQ sample rate and
        /// returns the rate obtained. The ADC runs as close to its maximum as the decimation allows.
        /// </summary>
        private static double Set_Sample_Rate(VSA2017ParameterInfo _Para, double _SampleRate)
        {
            double rate = Math.Min(_SampleRate, ADCSampleRateMaxValue);
            int decimation = (int)Math.Min(Math.Max(Math.Floor(ADCSampleRateMaxValue / rate), 1), byte.MaxValue);

            // Rounding the timer ticks down keeps the CIC output at or above the wanted rate, so
            // the DDS increment stays below 2^32.
            double ticks = Math.Floor(TimerClock / (rate * decimation));
            double prescaler = Math.Ceiling(ticks / 65536);
            _Para.ptlADCTrgoPrescaler = (ushort)(prescaler - 1);
            _Para.ptlADCTrgoPeriod = (ushort)(Math.Floor(ticks / prescaler) - 1);
            double cicRate = TimerClock / (prescaler * (_Para.ptlADCTrgoPeriod + 1)) / decimation;

            _Para.ptlCICLoopCount = (byte)decimation;
            _Para.ptlCICDelayCount = 1;
            _Para.ptlCICShiftCount = (byte)Math.Ceiling(CICStages * Math.Log(decimation, 2));
            _Para.ptlDDSVariable = 0;
            _Para.ptlDDSIncrement = (uint)Math.Min(Math.Round(rate / cicRate * 4294967296.0), uint.MaxValue);
            _Para.ptlDDSNumber = _Para.ptlTxPoints;
            return cicRate * _Para.ptlDDSIncrement / 4294967296.0;
        }

        /// <summary>
        /// Auto or recalculated VBW. Auto takes VBW = RBW; otherwise the chosen column is kept for
        /// the current RBW. Outside PLL mode the video filter is off and VBW equals RBW.
        /// </summary>
        public static void Set_VBW(ref TSADongleInfo _TSADongle)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;
            para.VBWIndex = para.RBWIndexOfPLL;

            if (!CanModifyVBWOrNot(_TSADongle))
            {
                para.ptlVBWTableIndex = 0;
                para.VBW = (uint)para.RBW;
                return;
            }

            int column = 0;
            if (!para.AutoVBW)
                column = Math.Min(Math.Max(para.ptlVBWTableIndex - VBWTableIndexOffset, 0), VBW.GetLength(1) - 1);
            Set_VBW(ref _TSADongle, (byte)(column + VBWTableIndexOffset));
        }

        public static void Set_VBW(ref TSADongleInfo _TSADongle, byte _VBWTableIndex)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;
            para.VBWIndex = para.RBWIndexOfPLL;
            para.ptlVBWTableIndex = _VBWTableIndex;
            para.VBW = VBW[para.VBWIndex, _VBWTableIndex - VBWTableIndexOffset];
        }

        #endregion

        #region Amplitude

        /// <summary>
        /// Sets the reference level (dBm, kept within AmplitudeMinValue..AmplitudeMaxValue) and the
        /// gain chain for it: attenuator in 10 dB steps keeping the mixer at or below
        /// MixerMaxLevel, preamplifier below PreampOnLevel, and VGC bringing the reference level to
        /// the detector's full scale. The dongle corrects its data for that gain, so a signal of
        /// L dBm reads L + RawLevelOffset dB (10 log10 of a power point, 20 log10 of an FFT bin);
        /// ReferenceValue is what a signal at the reference level reads.
        /// </summary>
        public static void Set_Amplitude(ref TSADongleInfo _TSADongle, double _Amplitude)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;
            para.Amplitude = Math.Min(Math.Max(_Amplitude, AmplitudeMinValue), AmplitudeMaxValue);

            double attenuator = Math.Min(Math.Max(Math.Ceiling((para.Amplitude - MixerMaxLevel) / 10) * 10, 0), AttenuatorMaxValue);
            bool preamp = para.Amplitude < PreampOnLevel;
            double level = para.Amplitude - attenuator + (preamp ? PreampGain : 0);
            double vgc = Math.Min(Math.Max(Math.Round(DetectorFullScaleLevel - level), 0), VGCMaxValue);

            para.ptlAttn = (byte)attenuator;
            para.ptlSetAmplitudePin = preamp;
            para.ptlVGCPara = (byte)vgc;
            para.ReferenceValue = para.Amplitude + RawLevelOffset;
        }

        /// <summary>
        /// Completes whichever of antenna factor and gain is double.MaxValue from the other at the
        /// centre frequency, stores the antenna factor and the unit offset it gives.
        /// </summary>
        public static void Set_AntennaFactor(ref double _AntennaFactor, ref double _Gain, ref TSADongleInfo _TSADongle)
        {
            Unit.UnitConversion.Calculate_Antenna_Parameter(ref _AntennaFactor, ref _Gain, _TSADongle.VSA2017Para.CenterFrequency);
            _TSADongle.VSA2017Para.AntennaFactor = _AntennaFactor;
            _TSADongle.VSA2017Para.AdditionalValueForUnit = Unit.UnitConversion.Amplitude_Unit_Conversion(_TSADongle.VSA2017Para.AmplitudeUnitIndex, _AntennaFactor);
        }

        #endregion

        #region IQ input and clock

        public static object Get_IQ_Mode_Description(TSADongleInfo _TSADongle)
        {
            return IQModeDescription[Convert.ToInt32(_TSADongle.VSA2017Para.ExternalIQ)];
        }

        /// <summary>
        /// Applies ExternalIQ to ptlMode.
        /// </summary>
        public static void Set_IQ_Mode(TSADongleInfo _TSADongle)
        {
            VSA2017ParameterInfo para = _TSADongle.VSA2017Para;
            para.ptlMode = Return_Final_Mode(para.ptlMode, para.DetectorType, para.ptlMode, para.ExternalIQ);
        }

        /// <summary>
        /// Tuner baseband low-pass bandwidth of a register value: 4 MHz at Max2112LPFMinValue,
        /// 145 kHz more per step.
        /// </summary>
        public static object Get_Lowpass_Filter_Bandwidth(byte _Register)
        {
            return (4 + (_Register - Max2112LPFMinValue) * 0.145).ToString("0.###") + "MHz";
        }

        /// <summary>
        /// Bandwidths of Max2112LPFMinValue..Max2112LPFMaxValue in order.
        /// </summary>
        public static object[] Get_Lowpass_Filter_Bandwidth_Array()
        {
            object[] bandwidths = new object[Max2112LPFMaxValue - Max2112LPFMinValue + 1];
            for (int i = 0; i < bandwidths.Length; i++)
                bandwidths[i] = Get_Lowpass_Filter_Bandwidth((byte)(i + Max2112LPFMinValue));
            return bandwidths;
        }

        /// <summary>
        /// The crystal divider sits in bits 7-5 of the tuner register, as divider - 1.
        /// </summary>
        public static byte Get_XTAL_Divider_Register_Value(byte _Divider)
        {
            return (byte)((_Divider - 1) << 5);
        }

        public static object Get_XTAL_Divider_Setting_Description(byte _Divider)
        {
            return "XTAL / " + _Divider;
        }

        public static object Get_XTAL_Divider_Setting_Description(TSADongleInfo _TSADongle)
        {
            return Get_XTAL_Divider_Setting_Description((byte)((_TSADongle.VSA2017Para.ptlMax2112XTALDividerRegister >> 5) + 1));
        }

        /// <summary>
        /// Position of the current divider in the list XTALDividerValue[0]..XTALDividerValue[1].
        /// </summary>
        public static int Get_XTAL_Divider_Setting_Index(TSADongleInfo _TSADongle)
        {
            return (_TSADongle.VSA2017Para.ptlMax2112XTALDividerRegister >> 5) + 1 - XTALDividerValue[0];
        }

        #endregion

        #region Demodulation

        public static string Return_Demodulation_Name(DemodulationMode _DemodulationMode)
        {
            return _DemodulationMode.ToString().TrimStart('_');
        }

        /// <summary>
        /// Time per division in µs of the analog demodulation chart at a sample rate.
        /// </summary>
        public static double Get_MsDiv_Value(ulong _SampleRate, int _Divisions)
        {
            return (double)AnalogDisplaySamples / _Divisions * 1e6 / _SampleRate;
        }

        /// <summary>
        /// Sample rate that gives a time per division (µs); the inverse of Get_MsDiv_Value.
        /// </summary>
        public static ulong Get_SymbolRate_Value(double _TimePerDivision, int _Divisions)
        {
            double rate = (double)AnalogDisplaySamples / _Divisions * 1e6 / _TimePerDivision;
            return rate >= ulong.MaxValue ? ulong.MaxValue : (ulong)Math.Max(rate, 0);
        }

        #endregion

        /// <summary>
        /// Factory settings: full span swept from its start, auto RBW and VBW, Normal detector,
        /// 0 dBm reference level in dBm, internal IQ, no demodulation, stopped.
        /// </summary>
        public static void Set_Default_Value(ref TSADongleInfo _TSADongle, USBDongleInfo _USBDongleInfo)
        {
            _TSADongle.USBDongleInfo = _USBDongleInfo;

            VSA2017ParameterInfo para = new VSA2017ParameterInfo();
            _TSADongle.VSA2017Para = para;

            para.StartFrequency = FullSpanFrequencyMinValue;
            para.SpanFrequency = FrequencyMaxValue - FullSpanFrequencyMinValue;
            para.AutoRBWOfPLL = true;
            para.AutoRBWOfFFT = true;
            para.AutoVBW = true;
            para.RBWWindowParameterOfFFT = DefaultRBWWindowParameterOfFFT;
            para.DetectorType = (ushort)((int)DetectorType.Normal << DetectorShift);
            para.SymbolRate = DefaultSampleRateOfDigitalDemodulation;
            para.SamplesDividedBySymbol = DefaultSamplesDividedBySymbolOfDigitalDemodulation;
            para.FramePeriod = DefaultFramePeriod;
            para.SymbolDisplayNumberOfDigitalDemodulation = DefaultSymbolDisplayNumber;
            para.ptlMax2112LowpassFilterRegister = Max2112LPFDefaultValue;
            para.ptlMax2112XTALDividerRegister = Get_XTAL_Divider_Register_Value(XTALDividerValue[0]);

            Set_Parameter_from_Frequency(ref _TSADongle, UpdatedFrequencyType.StartFreq);
            Set_Amplitude(ref _TSADongle, 0);
        }
    }
}
