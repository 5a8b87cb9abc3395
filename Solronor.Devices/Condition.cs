/*
 * Condition is a serializable setting type, with ConditionDown and ConditionUp registered as XML
 * subtypes. RaiseEvent wraps the given device in a TConditionEvent and notifies any OnCondition
 * subscribers.
 */
using System;
using System.Xml.Serialization;

namespace Solronor.Devices
{
    [Serializable]
    [XmlInclude(typeof(ConditionDown))]
    [XmlInclude(typeof(ConditionUp))]
    public partial class Condition : BusController.ISettingable
    {
		protected void RaiseEvent( GenericDeviceBase device )
		{
			if ( OnCondition != null )
				OnCondition( this, new TConditionEvent( device ) );
		}

		public event EventHandler<TConditionEvent> OnCondition;
	}

	public class ConditionDown : Condition
	{
		
	}

	public class ConditionUp : Condition
	{
		public override bool TestValue(decimal value)
		{
			return base.TestValue(value);
		}
	}
}
