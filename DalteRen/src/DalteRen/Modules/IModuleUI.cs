namespace DalteRen.Modules
{
    /// <summary>
    /// A control a module places where its UIType says
    /// </summary>
    public interface IModuleUI
    {
        object GetUIControl(object reference, UIMode mode);

        string GetUIHeader(object reference);

        string GetUIID();

        void SaveChanges(object reference);

        UIType GetType();
    }
}
