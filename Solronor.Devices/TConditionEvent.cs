/*
 * Event arguments that carry the device passed to Condition.RaiseEvent; the device is set once in
 * the constructor and can only be read.
 */
using System;

namespace Solronor.Devices
{
    public class TConditionEvent :EventArgs
    {
		private GenericDeviceBase device;
        public GenericDeviceBase Device
        {
            get
            {
                return device;
            }
        }

        public TConditionEvent(GenericDeviceBase device)
        {
            this.device = device;
        }
    }
}
