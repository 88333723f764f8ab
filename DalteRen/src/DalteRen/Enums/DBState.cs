namespace DalteRen.Enums
{
    public enum DBState
    {
        //state of the entity is syncronous with the db
        Actual,
        //Entity was updated clientside
        Changed,
        //Entity was created clienside
        New,
        //Entity has been deleted clientside
        Deleted,
        //Entity was detached from the datacontext
        Detached,
        Clean = Actual,
        Modified = Changed
    }
}
