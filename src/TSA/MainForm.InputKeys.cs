/*
 * Handles keyboard input for the form's numeric entry controls. It filters typed characters,
 * toggles the sign, rejects a second dot, and steps the digit at the caret up or down with the
 * arrow keys. Escape hides the input controls, and Enter or a finished step commits through the
 * btnEnter buttons. The dot and minus characters come from
 * CustomizeButtons.AllButtons.KeyButtonsDescription, so every check here follows that table.
 * On-screen key buttons are replayed as real keystrokes, so they pass through the same KeyDown and
 * KeyPress filters as the physical keyboard.
 */
using System;
using System.Windows.Forms;
 
namespace TSA
{
    public partial class MainForm : Form
    {
        //取消數據輸入/Cancel Data Typed In
        private void cboInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys.Escape (27) and Keys.Enter (13) have the same numeric values as the Escape and
            // carriage-return characters, so the enum values can be compared directly with
            // KeyChar.
            if (e.KeyChar == Convert.ToInt32(Keys.Escape))
            {
                Set_Input_Controls_Invisible();
            }
            //Press Enter
            if (e.KeyChar == Convert.ToInt32(Keys.Enter))
            {
                // Enter commits by clicking the button at index 4, with no lookup by unit, so
                // btnEnter must hold at least five buttons.
                btnEnter[4].PerformClick();
            }
        }

        /// <summary>
        /// Returns the first button whose text contains _Unit. If none matches, it returns the last
        /// button in the array as a fallback, so the result is never null for a non-empty array.
        /// </summary>
        Button Get_Enter_Button(string _Unit)
        {
            for (int i = btnEnter.GetLowerBound(0); i < btnEnter.Length; i++)
            {
                if ((btnEnter[i].Text.IndexOf(_Unit) != -1))
                {
                    return btnEnter[i];
                }
            }
            return btnEnter[btnEnter.GetUpperBound(0)];
        }
        
        private void btnKey_Click(object sender, EventArgs e)
        {
            // The visible input gets focus first so that the synthesized keystroke below lands in
            // it rather than on the clicked button.
            if (txtInput.Visible)
            {
                txtInput.Focus();
            }
            else if (cboInput.Visible)
            {
                cboInput.Focus();
            }
            // The button's Tag is converted to a byte and sent as the virtual-key code, with flags
            // 0 for the key press.
            Win32.User.keybd_event(Convert.ToByte(((Button)sender).Tag), 0, 0, 0);
            // KEYEVENTF_KEYUP releases the key again.
            Win32.User.keybd_event(Convert.ToByte(((Button)sender).Tag), 0, 2, 0);
        }

        /// <summary>
        /// Adds or subtracts _multiple times the place value of the digit just left of the caret.
        /// It then reformats the text to keep its digit layout, restores the caret to the same
        /// decimal place, and commits through the enter button that matches the current unit.
        /// </summary>
        void Write_to_Input_TextBox(TextBox _InputTextBox, bool _blnIncreasment, Int32 _multiple)
        {
            if (_InputTextBox.Text == "")
            {
                _InputTextBox.Text = "0";
            }
            int CurrentSelectedIndex = _InputTextBox.SelectionStart;
            int DotIndex = _InputTextBox.Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot]);
            int MinusIndex = _InputTextBox.Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus]);

            // Nothing happens when the caret is at the start, right after a leading minus, or
            // right after the dot, because no digit sits to its left there.
            if ((CurrentSelectedIndex != 0) && ((MinusIndex != 0) || (CurrentSelectedIndex != 1)) && (CurrentSelectedIndex != DotIndex + 1 /*Dot doesn't work*/))
            {
                int decimalCount = 0;
                int formatDotCount = 0;
                if (DotIndex != -1)
                {
                    decimalCount = _InputTextBox.TextLength - DotIndex - 1;
                    // This is the power of ten of the digit left of the caret. For "12.34" with
                    // the caret at 1 it is 1, giving a step of 10; with the caret at 2 it is 0,
                    // giving a step of 1.
                    formatDotCount = DotIndex - CurrentSelectedIndex;
                }
                else
                {
                    formatDotCount = _InputTextBox.TextLength - CurrentSelectedIndex;
                }
                if (formatDotCount < 0)
                {
                    // Past the dot the raw difference counts the dot as a slot. For "12.34" with
                    // the caret at 4 the difference is -2, which becomes -1, so the step is 0.1 on
                    // the '3'.
                    formatDotCount = formatDotCount + 1;
                }

                double AddValue = Math.Pow(10, formatDotCount) * _multiple;
                double newValue = 0;
                if (_blnIncreasment)
                {
                    newValue = Convert.ToDouble(_InputTextBox.Text) + AddValue;
                }
                else
                {
                    newValue = Convert.ToDouble(_InputTextBox.Text) - AddValue;
                }
                int Dot = 0;
                int Minus = 0;
                if (DotIndex != -1)
                {
                    Dot = 1;
                }
                if (MinusIndex != -1)
                {
                    Minus = 1;
                }
                // Counts the integer digits only. For "-12.34" this is 6 - 2 - 1 - 1 = 2.
                int IntegralPart = _InputTextBox.TextLength - decimalCount - Dot - Minus;

                string FormatString = String.Empty;

                for (int i = 0; i < IntegralPart; i++)
                {
                    FormatString = FormatString + "0";
                }
                FormatString = FormatString + ".";

                for (int i = 0; i < decimalCount; i++)
                {
                    FormatString = FormatString + "0";
                }

                // A format such as "00.00" keeps leading zeros and the number of decimals. If a
                // carry widens the number, the text grows: 9.5 stepped by 1 becomes "10.5".
                _InputTextBox.Text = newValue.ToString(FormatString);
                DotIndex = _InputTextBox.Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot]);
                if (DotIndex == -1)
                {
                    // With no decimals the formatted text may have no dot, so the end of the text
                    // serves as the dot position.
                    DotIndex = _InputTextBox.TextLength;
                }
                // The caret is placed by its distance from the dot, not its old index, so it
                // follows the same place value when the integer width changes. For "9.5" the caret
                // moves from 1 to 2, just after "10".
                CurrentSelectedIndex = DotIndex - formatDotCount;
                if (formatDotCount < 0)
                {
                    CurrentSelectedIndex = CurrentSelectedIndex + 1;
                }
                if (CurrentSelectedIndex < 0)
                {
                    CurrentSelectedIndex = 0;
                }
                _InputTextBox.SelectionStart = CurrentSelectedIndex;
                // Each step is committed at once, not only when Enter is pressed.
                Get_Enter_Button(lblInputUnit.Text).PerformClick();
            }
        }

        private void txtInput_KeyDown(object sender, KeyEventArgs e)
        {
            //增加或減少/Increase or Decrease
            if (e.KeyValue == Convert.ToInt32(Keys.Up) || e.KeyValue == Convert.ToInt32(Keys.Down))
            {
                // Marking the key handled keeps Up and Down from moving the caret in the text box.
                e.Handled = true;
                bool blnIncreasment = false;
                if (e.KeyValue == Convert.ToInt32(Keys.Up))
                {
                    blnIncreasment = true;
                }
                Write_to_Input_TextBox((TextBox)sender, blnIncreasment, 1);
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.Left))
            {
                // A caret just after the first digit cannot step a higher place, so a leading zero
                // is inserted (after the minus, if present) and the caret stays put. The next Left
                // press or step then targets the new digit.
                if ((((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus]) < 0) && (((TextBox)sender).SelectionStart == 1))
                {
                    e.Handled = true;
                    ((TextBox)sender).Text = "0" + ((TextBox)sender).Text;
                    ((TextBox)sender).SelectionStart = 1;
                }
                else if ((((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus]) >= 0) && (((TextBox)sender).SelectionStart == 2))
                {
                    e.Handled = true;
                    ((TextBox)sender).Text = ((TextBox)sender).Text.Substring(0, 1) + "0" + ((TextBox)sender).Text.Substring(1);
                    ((TextBox)sender).SelectionStart = 2;
                }
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.Right))
            {
                // At the end, add a trailing zero so there is a new lower digit to step; a whole
                // number gets the dot first, so its value stays the same.
                if (((TextBox)sender).SelectionStart == ((TextBox)sender).Text.Length)
                {
                    e.Handled = true;
                    if (((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot]) < 0)
                        ((TextBox)sender).Text = ((TextBox)sender).Text + CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot];
                    ((TextBox)sender).Text = ((TextBox)sender).Text + "0";
                    ((TextBox)sender).SelectionStart = ((TextBox)sender).Text.Length;
                }
            }
        }

        private void txtInput_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys.D0 to Keys.D9 equal the character codes '0' to '9'. Any other character is
            // swallowed unless it is Backspace, Enter, Escape, or the first ASCII byte of the
            // configured dot or minus text.
            if ((e.KeyChar < Convert.ToInt32(Keys.D0) || e.KeyChar > Convert.ToInt32(Keys.D9)) && 
                    (e.KeyChar != Convert.ToInt32(Keys.Back) && e.KeyChar != Convert.ToInt32(Keys.Enter) && 
                            e.KeyChar != Convert.ToInt32(Keys.Escape) && e.KeyChar != System.Text.Encoding.ASCII.GetBytes(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot])[0]) && 
                                    e.KeyChar != System.Text.Encoding.ASCII.GetBytes(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus])[0])
            {
                e.Handled = true;
            }
            // Minus never inserts at the caret; it toggles a sign kept at position 0. The caret
            // shifts by one either way, clamped at 0, so it stays on the same digit.
            if (e.KeyChar == System.Text.Encoding.ASCII.GetBytes(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus])[0])
            {
                e.Handled = true;
                int icurPos = ((TextBox)sender).SelectionStart;
                if (((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus]) <= -1)
                {
                    ((TextBox)sender).Text = CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus] + ((TextBox)sender).Text;
                    ((TextBox)sender).SelectionStart = icurPos + 1;
                }
                else
                {
                    ((TextBox)sender).Text = ((TextBox)sender).Text.Substring(1);
                    ((TextBox)sender).SelectionStart = (icurPos - 1) < 0 ? 0 : (icurPos - 1);
                }
            }
            // A dot is rejected once the text already contains one.
            if (e.KeyChar == System.Text.Encoding.ASCII.GetBytes(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot])[0] && (((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot]) >= 0))
            {
                e.Handled = true;
            }
            //Entering 0 which's position is before minus.
            if ((e.KeyChar == System.Text.Encoding.ASCII.GetBytes(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Dot])[0] || 
                    (e.KeyChar >= Convert.ToInt32(Keys.D0) && e.KeyChar <= Convert.ToInt32(Keys.D9))) && 
                        (((TextBox)sender).SelectionStart == 0) && 
                            (((TextBox)sender).Text.IndexOf(CustomizeButtons.AllButtons.KeyButtonsDescription[(int)CustomizeButtons.AllButtons.ButtonIndex.Minus]) != -1))
            {
                // Blocking digits and the dot at position 0 keeps the minus as the first
                // character. The sign toggle's Substring(1) and the Left-key zero insertion both
                // depend on this.
                e.Handled = true;
            }

            //取消數據輸入/Cancel Data Typed In
            if (e.KeyChar == Convert.ToInt32(Keys.Escape))
            {
                // The text box shares the combo box's Escape behaviour, hiding the input controls
                // without committing.
                Set_Input_Controls_Invisible();
            }
            if (e.KeyChar == Convert.ToInt32(Keys.Enter))
            {
                btnEnter[4].PerformClick();
            }
        }

        /// <summary>
        /// Unlike Get_Enter_Button, this needs an exact text match and returns -1 when no button
        /// matches.
        /// </summary>
        int Return_Enter_Button_Index(string _ButtonText)
        {
            for (int i = btnEnter.GetLowerBound(0); i < btnEnter.Length; i++)
            {
                if (btnEnter[i].Text == _ButtonText)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
