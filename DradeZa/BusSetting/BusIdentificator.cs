/*
 * Maps a bus controller's runtime type to its settings window for the shared edit and create flow
 * in Identificator. Only the Modbus controller is supported, and any other type raises an
 * ApplicationException.
 */
using System;
using Solronor.BusController;

namespace DradeZa.BusSetting
{
    class BusIdentificator: Identificator<BusControllerBase>
    {
        #region ParentMethods

        protected override ISettingWindow<BusControllerBase> GetEditWindow(System.Type TypeOfElement)
        {
            if (TypeOfElement == typeof(Solronor.BusController.Modbus))
            {
                return new Modbus();
            }
            else
            {
                throw new ApplicationException("Type " + TypeOfElement.ToString() + " is not defined in BusIdentificator");
            }
        }
        #endregion
    }

    
}
