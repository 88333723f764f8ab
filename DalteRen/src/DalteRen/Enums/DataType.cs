namespace DalteRen.Enums
{
    //WARNING!
    //If you change a value in this enum,
    //it will break existing search configurations, making automatic searches consider the wrong subset of data
    public enum DataType
    {
        /// <summary>
        /// Session is 0, so an unset DataType reads as Session.
        /// </summary>
        Session = 0,
        Package = 1,
        Employee = 2,
        Cost = 3,
        Customer = 4,
        Global = 5
    }
}
