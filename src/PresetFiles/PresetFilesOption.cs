using DongleParameter;
using SpectrumAnalyzer.LimitLine;
using SpectrumAnalyzer.Marker;

namespace PresetFiles
{
    /// <summary>
    /// The parts of a preset; a part left null is neither saved nor loaded. Loading fills the
    /// given objects in place, so they must be the ones the form uses.
    /// </summary>
    public class PresetFilesOption
    {
        public TSADongleInfo TSADongle { get; set; }

        public MarkerInfo[] Marker { get; set; }

        public DeltaMarkerInfo[] DeltaMarker { get; set; }

        public LimitLineInfo LimitLine { get; set; }
    }
}
