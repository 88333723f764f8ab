namespace AttachmentsDB
{

public class AttachmentsDatabase
{
    static protected string _connectionString = string.Empty;

    public static void Init(string connectionString)
    {
        _connectionString = connectionString;
    }

    public static Entities GetContext()
    {
        Entities oRet = null;
        if (string.IsNullOrEmpty(_connectionString))
        {
            oRet = new Entities();
        }
        else
        {
            oRet = new Entities(_connectionString);
        }
        
        return oRet;
    }
}

}
