using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace TSA.Tests
{
    /// <summary>
    /// The jobs of the main window, through its own controls.
    /// </summary>
    public class FormTests
    {
        [Fact]
        public void Start_ShowsFunctionButtonsAndListsTheDongle()
        {
            using (FormSession session = new FormSession())
            {
                Button[] functions = session.Get<Button[]>("btnFunction");
                Assert.Equal(CustomizeButtons.AllButtons.FunctionButtonsDescription, functions.Select(b => b.Text));
                Assert.True(functions.All(b => b.Visible && b.Parent.Visible));
                // The attached dongle is found, selected and shown.
                Assert.Equal(FormSession.TSA2012Serial, session.Dongle.USBDongleInfo.SerialNumber);
                Assert.Equal(SpectrumAnalyzer.Model.DeviceStatus[0], session.Get<Label[]>("lblDeviceStatus")[0].Text);
            }
        }
    }
}
