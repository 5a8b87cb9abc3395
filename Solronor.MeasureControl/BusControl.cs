/*
 * Groups one bus controller with the devices attached to it and keeps every listed device pointed
 * at that controller: assigning Bus, adding a device or calling Validate each hands the current
 * controller to the devices through SetBus.
 */
using System;
using System.Collections.Generic;
using Solronor.BusController;
using Solronor.Devices;

namespace Solronor.MeasureControl
{
    public class BusControl
    {
        BusControllerBase _bus;
        List<GenericDeviceBase> _deviceslist = new List<GenericDeviceBase>();

        public List<GenericDeviceBase> DevicesList
        {
            get { return _deviceslist; }
            set 
            {
                // Replacing the list does not call SetBus, so Validate is needed afterwards to
                // attach the new devices to the bus.
                _deviceslist = value;
                Console.WriteLine("Device list {0}", DevicesList);
            }
        }

        public BusControl()
        {

        }

        public BusControl(BusControllerBase bus)
        {
            _bus = bus;
        }

        public BusControllerBase Bus
        {
            get { return _bus; }
            set 
            { 
                _bus = value;
                foreach(GenericDeviceBase dev in DevicesList)
                {
                    dev.SetBus(value);
                }
            }
        }

        public void AddDevice(GenericDeviceBase dev)
        {
            _deviceslist.Add(dev);
            dev.SetBus(_bus);
        }

        public void Validate()
        {
            foreach (GenericDeviceBase dev in DevicesList)
            {
                dev.SetBus(_bus);
            }
        }

        /// <summary>
        /// Lets a BusControl be used directly in a foreach over its devices.
        /// </summary>
        public IEnumerator<GenericDeviceBase> GetEnumerator()
        {
            return DevicesList.GetEnumerator();
        }
    }
}
