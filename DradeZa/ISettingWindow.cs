namespace DradeZa
{
    /// <summary>
    /// A window that edits one element of type T or creates a new one.
    /// </summary>
    public interface ISettingWindow<T>
    {
        void Edit(T element);
        void New();
        T Value { get; }
        bool Dialog();
        bool Result { get; }
    }
}
