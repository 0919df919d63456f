/*
 * Checks the tables that describe the column of second-function buttons and the code that fills
 * the twelve buttons from them: captions, enabled flags, tags and visibility. It also checks, for
 * every table found by reflection, the size, the position kept in each ID's low byte and that IDs
 * are unique across tables. A further test checks that each unit's Enter button sits at that
 * unit's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CustomizeButtons;
using Unit;
using Xunit;

namespace TSA.Tests
{
    public class CustomizeButtonsTests
    {
        [Fact]
        public void Panel_ShowsCaptionsEnablesAndEntriesAndHidesTheRest()
        {
            // Twelve buttons, the largest column the tables are allowed to fill.
            Button[] buttons = Enumerable.Range(0, 12).Select(i => new Button()).ToArray();
            SecondFunctionButtonInfo[] table = SecondFunctionButtonsDefine.ChannelPowerSecondFunctionButtons;
            // One entry per table row: a switch state, null for a caption with only the
            // description, and 2500000 for the frequency shown below as 2.5MHz.
            object[] text = { AllButtons.SwitchStatusText[1], null, 3, 2500000u, null };
            bool[] enable = { true, false, true, true, false };

            SecondFunctionButtons.Return_Second_Function_Button_Text(buttons, table, text, enable);

            // SwitchStatusText[1] is expected as "On" on a second line, and a null entry leaves
            // the description alone.
            Assert.Equal(table[0].Description + Environment.NewLine + "On", buttons[0].Text);
            Assert.Equal(table[1].Description, buttons[1].Text);
            // The text box reads the number and a FrequencyUnit back from the second line.
            Assert.Equal(table[3].Description + Environment.NewLine + "2.5MHz", buttons[3].Text);
            Assert.Equal(enable, buttons.Take(5).Select(b => b.Enabled).ToArray());
            // The tag holds the table entry itself, not a copy.
            Assert.Same(table[4], buttons[4].Tag);
            Assert.All(buttons.Take(5), b => Assert.True(b.Visible));
            // Buttons past the table's five rows are hidden.
            Assert.All(buttons.Skip(5), b => Assert.False(b.Visible));
            Assert.Same(buttons[3], SecondFunctionButtons.Get_Second_Function_Button(buttons, table[3].ID));
        }

        [Fact]
        public void Tables_FitTheColumnAndTheirIDsAreUniqueWithThePositionInTheLowByte()
        {
            // Every public static field is cast to a table array, so a field of any other type
            // would make this test throw.
            List<SecondFunctionButtonInfo[]> tables = typeof(SecondFunctionButtonsDefine)
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => (SecondFunctionButtonInfo[])f.GetValue(null)).ToList();

            Assert.All(tables, t => Assert.InRange(t.Length, 1, 12));
            foreach (SecondFunctionButtonInfo[] table in tables)
            {
                for (int i = 0; i < table.Length; i++)
                {
                    // For example, the third entry of any table must have 2 in the low byte of its
                    // ID.
                    Assert.Equal(i, table[i].ID & 0xFF);
                }
            }
            List<int> ids = tables.SelectMany(t => t.Select(b => b.ID)).ToList();
            Assert.Equal(ids.Count, ids.Distinct().Count());
            // Both demodulation setups open the Set Axis panel, matched by the digital title.
            Assert.Equal(SecondFunctionButtonsDefine.VSA2017DigitalDemodulationSetupSecondFunctionButtons.Last().Description,
                         SecondFunctionButtonsDefine.VSA2017AnalogDemodulationSetupSecondFunctionButtons[8].Description);
        }

        [Fact]
        public void EnterButton_FoundByTheShownUnitIsThatUnitsButtonOrPlainEnter()
        {
            // MainForm.Get_Enter_Button: the first button whose text contains the unit, else the
            // last (plain Enter, which keeps the unit); btnEnter_Click applies unit index i.
            string[] enter = AllButtons.EnterButtonsDescription;
            foreach (string[] units in new[] { UnitConversion.FrequencyUnit, UnitConversion.TimeUnit })
            {
                for (int i = 0; i < units.Length; i++)
                {
                    int found = Array.FindIndex(enter, t => t.IndexOf(units[i]) != -1);
                    // A unit found on some Enter button must sit at its own index, so that
                    // btnEnter_Click applies the right unit; -1 means the plain Enter button is
                    // used instead.
                    Assert.True(found == i || found == -1, units[i] + " -> " + found);
                }
            }
        }
    }
}
