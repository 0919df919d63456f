using System;
using System.Windows.Forms;
using Unit;

namespace CustomizeButtons
{
    public static class SecondFunctionButtons
    {
        /// <summary>
        /// Shows one table on the second-function column: button i gets entry i in its Tag, the
        /// caption from _Text[i] and the state _Enable[i]; buttons past the table are hidden. A
        /// null text shows the description alone, any other "description" newline "value unit",
        /// which MainForm.Return_Value_And_Unit reads back when the text box opens.
        /// </summary>
        public static void Return_Second_Function_Button_Text(Button[] _Buttons, SecondFunctionButtonInfo[] _ButtonsInfo, object[] _Text, bool[] _Enable)
        {
            for (int i = 0; i < _Buttons.Length; i++)
            {
                if (i < _ButtonsInfo.Length)
                {
                    _Buttons[i].Tag = _ButtonsInfo[i];
                    _Buttons[i].Text = Return_Caption(_ButtonsInfo[i], _Text[i]);
                    _Buttons[i].Enabled = _Enable[i];
                    _Buttons[i].Visible = true;
                }
                else
                {
                    _Buttons[i].Visible = false;
                }
            }
        }

        /// <summary>
        /// The button whose Tag holds the entry with this ID, or null.
        /// </summary>
        public static Button Get_Second_Function_Button(Button[] _Buttons, int _ID)
        {
            foreach (Button _Button in _Buttons)
            {
                SecondFunctionButtonInfo Info = _Button.Tag as SecondFunctionButtonInfo;
                if (Info != null && Info.ID == _ID)
                {
                    return _Button;
                }
            }
            return null;
        }

        private static string Return_Caption(SecondFunctionButtonInfo _Info, object _Value)
        {
            if (_Value == null)
            {
                return _Info.Description;
            }
            string Value = Convert.ToString(_Value);
            string UnitString = string.Empty;
            switch (_Info.InputUnit)
            {
                case SecondFunctionButtonInfo.Unit.Frequency:
                case SecondFunctionButtonInfo.Unit.Time:
                    // Values are kept in Hz or microseconds and shown in the largest fitting unit,
                    // unrounded, since the text box takes this number back as typed input.
                    double Number = Convert.ToDouble(_Value);
                    UnitString = UnitConversion.ReturnPerfertUnit(_Info.InputUnit, Number);
                    Value = Convert.ToString(UnitConversion.ReturnValueWithUnit(Number, UnitString));
                    break;
                case SecondFunctionButtonInfo.Unit.AntennaFactor:
                    UnitString = UnitConversion.AntennaFactorUnit[0];
                    break;
                case SecondFunctionButtonInfo.Unit.AntennaGain:
                    UnitString = UnitConversion.AntennaGainUnit[0];
                    break;
                case SecondFunctionButtonInfo.Unit.Gain:
                    UnitString = UnitConversion.GainUnit[0];
                    break;
            }
            return AllButtons.Return_Button_Text(_Info.Description, Value, UnitString);
        }
    }
}
