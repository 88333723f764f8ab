namespace DalteRen.Modules
{
    /// <summary>
    /// A command a module places where its CommandType says
    /// </summary>
    public interface IModuleCommand
    {
        bool CanExecute(object reference);

        void Execute(object reference, out bool requireRefresh);

        string GetCommandID();

        string GetCommandTitle(object reference);

        object GetIcon();

        IconType GetIconType();

        string GetInputGesture();

        string GetInputGestureText();

        CommandType GetType();
    }
}
