namespace TSA
{
    /// <summary>
    /// Which parts of the settings "Save config" writes.
    /// </summary>
    public class SaveConfigInfo
    {
        public bool ParameterOption { get; set; }

        public bool MarksOption { get; set; }

        public bool DeltaMarksOption { get; set; }

        public bool LimitLineOption { get; set; }
    }
}
