namespace Solronor.BusController
{
    /// <summary>
    /// Marks the objects that the program's setting windows edit: buses, devices, triggers and
    /// conditions.
    /// </summary>
    public interface ISettingable
    {
    }
}
