/*
 * Checks helper routines on their own, with no form or port: scaling values to and from units and
 * picking the unit that fits, working antenna factor and gain out from each other, stepping a
 * value inside bounds with and without wrap-around, and saving preset files and reading them back.
 * Each test builds its own inputs. The preset test writes into fresh temporary folders and deletes
 * them afterwards, whether its asserts pass or fail.
 */
using System;
using System.IO;
using Common;
using CustomizeButtons;
using DongleParameter;
using PresetFiles;
using SpectrumAnalyzer.LimitLine;
using SpectrumAnalyzer.Marker;
using Unit;
using Xunit;

namespace TSA.Tests
{
    public class CommonTests
    {
        [Fact]
        public void UnitConversion_ConvertsBothWaysWithTheBestUnit()
        {
            // A value with a unit is scaled to the base unit, so 2.4 GHz becomes 2.4e9.
            Assert.Equal(2.4e9, UnitConversion.ReturnValueWithoutUnit(2.4, "GHz"));
            Assert.Equal(250000, UnitConversion.ReturnValueWithoutUnit(250, "ms"));

            // 2412000000 picks GHz, and dividing by that unit gives the 2.412 the next line
            // expects.
            Assert.Equal("GHz", UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, 2412000000UL));
            Assert.Equal(2.412, UnitConversion.ReturnValueWithUnit(2412000000UL, "GHz"));
            // 30000 is expected to pick kHz, and zero to fall back to Hz.
            Assert.Equal("kHz", UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, 30000d));
            Assert.Equal("Hz", UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Frequency, 0));
            // Times are in microseconds.
            Assert.Equal("ms", UnitConversion.ReturnPerfertUnit(SecondFunctionButtonInfo.Unit.Time, 250000u));
            Assert.Equal(250, UnitConversion.ReturnValueWithUnit(250000u, "ms"));
        }

        [Fact]
        public void UnitConversion_CaptionParsingFindsEachUnitBackAndFitsTheEnterButtons()
        {
            // MainForm.Return_Value_And_Unit: first frequency unit contained wins, last time unit
            // contained wins; btnEnter[4] is plain Enter, so at most four units.
            Assert.True(UnitConversion.FrequencyUnit.Length <= 4 && UnitConversion.TimeUnit.Length <= 4);
            // Array.Find returns the first entry contained in the caption, so an entry that is a
            // substring of a later one would be returned in its place; such entries must be listed
            // after it.
            foreach (string unit in UnitConversion.FrequencyUnit)
            {
                Assert.Equal(unit, Array.Find(UnitConversion.FrequencyUnit, u => ("2.5" + unit).Contains(u)));
            }
            // Array.FindLast returns the last entry contained in the caption, so an entry listed
            // after this one must not be a substring of this one's caption.
            foreach (string unit in UnitConversion.TimeUnit)
            {
                Assert.Equal(unit, Array.FindLast(UnitConversion.TimeUnit, u => ("2.5" + unit).Contains(u)));
            }
        }

        [Fact]
        public void UnitConversion_AntennaFactorAndGainAreWorkedOutFromEachOther()
        {
            // double.MaxValue marks the value to be worked out from the other. Here gain 10 at 100
            // MHz is expected to give a factor of 40 - 29.79 - 10 = 0.21, to six decimals.
            double factor = double.MaxValue;
            double gain = 10;
            UnitConversion.Calculate_Antenna_Parameter(ref factor, ref gain, 100000000);
            Assert.Equal(40 - 29.79 - 10, factor, 6);

            // The factor is now 0.21 from the first call, so working the gain back out must give
            // the original 10.
            gain = double.MaxValue;
            UnitConversion.Calculate_Antenna_Parameter(ref factor, ref gain, 100000000);
            Assert.Equal(10, gain, 6);
        }

        [Fact]
        public void Variable_Increament_WrapsWithLoopAndStopsWithout()
        {
            // Reading the arguments as value, lower bound, upper bound and step: stepping past 15
            // wraps to 0, 1 + 1 stays inside 0..2 as 2, and 0 - 1 wraps to 15.
            Assert.Equal(0, Function.Variable_Increament_with_Loop(15, 0, 15, 1));
            Assert.Equal(2, Function.Variable_Increament_with_Loop(1, 0, 2, 1));
            Assert.Equal(15, Function.Variable_Increament_with_Loop(0, 0, 15, -1));
            // Without wrap-around the value is held at the bound: 15 + 1 stays 15 and 1 - 4 stops
            // at 0.
            Assert.Equal(15, Function.Variable_Increament_without_Loop(15, 0, 15, 1));
            Assert.Equal(0, Function.Variable_Increament_without_Loop(1, 0, 15, -4));
        }

        [Fact]
        public void PresetFiles_SavedThenReadBackRestoreTheSettingsInPlace()
        {
            // A GUID in the name keeps this run's folder apart from any other.
            string folder = Path.Combine(Path.GetTempPath(), "PresetTest" + Guid.NewGuid().ToString("N"));
            try
            {
                // Each part gets values that differ from a fresh object's, so a read-back can be
                // told apart from the defaults.
                TSADongleInfo dongle = new TSADongleInfo();
                dongle.TSA2012Para.StartFrequency = 240000000;
                dongle.TSA2012Para.AntennaFactor = -12.345;
                dongle.VSA2017Para.CenterFrequency = 433920000;
                dongle.VSA2017Para.DemodulationMode = 3;
                dongle.VSA2017Para.TriggerIsOn = true;
                MarkerInfo[] markers = { new MarkerInfo("Marker1"), new MarkerInfo("Marker2") };
                markers[1].Enable = true;
                markers[1].ValueIndex = 123;
                DeltaMarkerInfo[] deltaMarkers = { new DeltaMarkerInfo() };
                deltaMarkers[0].EndMarkerIndex = 4;
                LimitLineInfo limitLine = new LimitLineInfo();
                limitLine.Enable = true;
                limitLine.DetectorMode = 2;
                limitLine.LimitLineUpperLimitSourceArray = new double[] { -20.5, -30 };

                PresetFilesOption saved = new PresetFilesOption { TSADongle = dongle, Marker = markers, DeltaMarker = deltaMarkers, LimitLine = limitLine };
                SavePresetFiles.General.Save_Preset_Files(saved, folder);

                PresetFilesOption loaded = new PresetFilesOption
                {
                    TSADongle = new TSADongleInfo(),
                    Marker = new[] { new MarkerInfo("Marker1"), new MarkerInfo("Marker2") },
                    DeltaMarker = new[] { new DeltaMarkerInfo() },
                    LimitLine = new LimitLineInfo()
                };
                // The dongle object is taken before the read, so the asserts on it check that the
                // values were written into this same object.
                TSADongleInfo target = loaded.TSADongle;
                // The expected count matches the four parts saved here; the marker-only save below
                // expects 1.
                Assert.Equal(4, LoadPresetFiles.General.Read_Preset_File(folder, ref loaded));

                Assert.Equal(240000000u, target.TSA2012Para.StartFrequency);
                Assert.Equal(-12.345, target.TSA2012Para.AntennaFactor);
                Assert.Equal(433920000UL, target.VSA2017Para.CenterFrequency);
                Assert.Equal(3, target.VSA2017Para.DemodulationMode);
                Assert.True(target.VSA2017Para.TriggerIsOn);
                Assert.True(loaded.Marker[1].Enable);
                Assert.Equal(123, loaded.Marker[1].ValueIndex);
                Assert.False(loaded.Marker[0].Enable);
                Assert.Equal(4, loaded.DeltaMarker[0].EndMarkerIndex);
                Assert.True(loaded.LimitLine.Enable);
                Assert.Equal(2, loaded.LimitLine.DetectorMode);
                Assert.Equal(new double[] { -20.5, -30 }, loaded.LimitLine.LimitLineUpperLimitSourceArray);

                // A part that was not saved is not read.
                SavePresetFiles.General.Save_Preset_Files(new PresetFilesOption { Marker = markers }, folder + "2");
                // Only the markers were saved to this folder, so only one part is expected to be
                // read.
                Assert.Equal(1, LoadPresetFiles.General.Read_Preset_File(folder + "2", ref loaded));
            }
            finally
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                if (Directory.Exists(folder + "2")) Directory.Delete(folder + "2", true);
            }
        }
    }
}
