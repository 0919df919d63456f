namespace CustomizeButtons
{
    /// <summary>
    /// One entry of a second-function table. The button that shows it keeps the entry in its
    /// Tag, and the form reads ID, ButtonFunction and InputUnit back from there.
    /// </summary>
    public class SecondFunctionButtonInfo
    {
        /// <summary>
        /// What a click does: Button runs its action at once, TextBox and ComboBox open the
        /// matching input editor over the button.
        /// </summary>
        public enum Function
        {
            Button,
            TextBox,
            ComboBox
        }

        /// <summary>
        /// The kind of unit the value carries. It picks the unit list the caption is written with
        /// and read back from; None shows and edits the bare number.
        /// </summary>
        public enum Unit
        {
            None,
            Frequency,
            Time,
            AntennaFactor,
            AntennaGain,
            Gain
        }

        /// <summary>
        /// First line of the caption. Two entries double as panel titles, so those must differ
        /// from every function and system button description.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Table number in the high byte, position in the table in the low byte.
        /// </summary>
        public int ID { get; }

        public Function ButtonFunction { get; }

        public Unit InputUnit { get; }

        public SecondFunctionButtonInfo(string _Description, int _ID, Function _ButtonFunction, Unit _InputUnit)
        {
            Description = _Description;
            ID = _ID;
            ButtonFunction = _ButtonFunction;
            InputUnit = _InputUnit;
        }
    }
}
