namespace Solronor.Devices
{
    public partial class ModbusDevice
    {
        /// <summary>
        /// Number format for the decimal places read by Init; DecimalConstant 0.01 gives "F2".
        /// </summary>
        public override string FormatValue()
        {
            return "F" + DecimalConstant.Scale;
        }
    }
}
