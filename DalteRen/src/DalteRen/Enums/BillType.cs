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
                         */,
        // the names the core and the plug-ins use for the same values
        NotQuote = None, NotBillable = None,
        Fixed = Offered, FixedPrice = Offered, HK1 = Offered, Prestation = Offered,
        HK2 = Credit, TimeBased = Credit, Session = Credit, PreBilled = Credit, BudgetProjectFix = Credit,
        Combined = Mixed
    };
}
