/*
 * Bundles the USB device details with both products' parameter sets, and creates all three on
 * construction so none starts null.
 */
using DeviceManagement;

namespace DongleParameter
{
    public class TSADongleInfo
    {
        public USBDongleInfo USBDongleInfo;
        public TSA2012ParameterInfo TSA2012Para;
        public VSA2017ParameterInfo VSA2017Para;

        public TSADongleInfo()
        {
            USBDongleInfo = new USBDongleInfo();
            TSA2012Para = new TSA2012ParameterInfo();
            VSA2017Para = new VSA2017ParameterInfo();
        }
    }
}
