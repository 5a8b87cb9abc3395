/*
 * Its ValueChangedDelegate has the signature of MeasureNode's value-change delegate. On an
 * error-free value that the condition accepts, it calls DoAction, which does nothing here.
 */
using System;
using Solronor.Devices;

namespace Solronor.Devices
{
	[Serializable]
    public class TriggerBase : Solronor.BusController.ISettingable
	{
		public Condition condition = new Condition();

        public virtual void ValueChangedDelegate(MeasureNode node, decimal value, ValueErrors error)
        {
			if (error == ValueErrors.None &&  condition!= null && condition.TestValue(value))
				DoAction();
        }

        public virtual void DoAction()
        {

        }
    }
}
