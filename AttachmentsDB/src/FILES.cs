/*
 * Row type for the Entities context's FILES set: id, name and bytes.
 */
namespace AttachmentsDB
{
public class FILES
{
    public long AUTOID { get; set; }
    public string FILENAME { get; set; }
    public byte[] FILEDATA { get; set; }
}

}
