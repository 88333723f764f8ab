namespace AttachmentsDB
{

public class Entities : System.Data.Entity.DbContext
{
    public Entities()
        : base("name=Entities")
    {
        this.Configuration.LazyLoadingEnabled = false;
    }
    public Entities(string connectionString)
        : base(connectionString)
    {
        this.Configuration.LazyLoadingEnabled = false;
    }

    protected override void OnModelCreating(System.Data.Entity.DbModelBuilder modelBuilder)
    {
        throw new System.Data.Entity.Infrastructure.UnintentionalCodeFirstException();
    }

    public virtual System.Data.Entity.DbSet<FILES> FILES { get; set; }
}

}
