/*
 * Shared edit and create flow: a subclass maps an element type to a settings window, which is
 * filled by Edit or New and shown modally. EditElement returns the confirmation, while
 * CreateElement returns the new value, or default(T) when cancelled.
 */
using Solronor.BusController;

namespace DradeZa
{
    internal abstract class Identificator<T> where T: ISettingable
    {
        #region Abstract methods

        protected abstract ISettingWindow<T> GetEditWindow(System.Type TypeOfElement);

        #endregion

        #region Common methods

        internal bool EditElement(T element)
        {
            ISettingWindow<T> w = GetEditWindow(element.GetType());
            w.Edit(element);
            return w.Dialog();
        }

        internal T CreateElement(System.Type TypeOfElement)
        {
            ISettingWindow<T> w = GetEditWindow(TypeOfElement);
            w.New();
            return w.Dialog() ? w.Value : default(T);
        }
        #endregion
    }
}
