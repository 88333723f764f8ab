namespace DalteRen.Enums
{
    public enum BillType
    {
        None,           //no offer yet
        Offered,        //100% offered
        Credit,         //second financing mode not allowed
        Mixed           /* 
                         * both financing modes are used
                         * credit values are computed from debit values
                         * and are therefore secondary
                         */
    };
}
