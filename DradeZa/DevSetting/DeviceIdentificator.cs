/*
 * Maps a device's runtime type to its settings window for Identificator's edit and create flow.
 * Only ModbusDevice has a window, and any other type raises an ApplicationException.
 */
using System;
using Solronor.Devices;

namespace DradeZa.DevSetting
{
    class DeviceIdentificator:Identificator<GenericDeviceBase>
    {
        #region ParentMethods

        protected override ISettingWindow<GenericDeviceBase> GetEditWindow(System.Type TypeOfElement)
        {
            if (TypeOfElement == typeof(Solronor.Devices.ModbusDevice))
            {
                return new ModbusDevice();
            }
            else
            {
                throw new ApplicationException("Type " + TypeOfElement.ToString() + " is not defined in BusIdentificator");
            }
        }
        #endregion
    }
}
