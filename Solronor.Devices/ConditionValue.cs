namespace Solronor.Devices
{
    public partial class Condition
    {
        /// <summary>
        /// A plain condition sets no limit of its own, so every value passes it.
        /// </summary>
        public virtual bool TestValue(decimal value)
        {
            return true;
        }
    }
}
