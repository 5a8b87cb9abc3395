using System;
using System.Xml.Serialization;
namespace Solronor.BusController
{
    /// <summary>
    /// Интерфейс для выбора шины
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(Modbus))]
    abstract public class BusControllerBase: ISettingable
    {
        
        /// <summary>
        /// Передает данные на шину
        /// </summary>
        /// <param name="data">Данные для передачи</param>
        abstract public void SendBytes(byte[] data);

        /// <summary>
        /// Принимает данные с шины
        /// </summary>
        /// <returns>Данные принятые с шины</returns>
        abstract public byte[] RecieveBytes();

        /// <summary>
        /// Проверяет, открыта ли шина
        /// </summary>
        abstract public bool isOpen { get; }

        /// <summary>
        /// Открывает шину
        /// </summary>
        abstract public void Open();

        /// <summary>
        /// Закрывает шину
        /// </summary>
        abstract public void Close();

        /// <summary>
        /// Short bus type name for display and selection, for example "Modbus".
        /// </summary>
        abstract public string Name { get; }

        /// <summary>
        /// Human-readable port settings, in the same order as ToString.
        /// </summary>
        abstract public string Parameters { get; }
    }
}
