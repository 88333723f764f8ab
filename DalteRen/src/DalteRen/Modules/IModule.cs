namespace DalteRen.Modules
{
    /// <summary>
    /// A module the client or the backend loads
    /// </summary>
    public interface IModule
    {
        string GetModuleID();

        void DeInit();
    }
}
