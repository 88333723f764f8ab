/*
 * Entity that links a source row to a target row, each identified by a table code and an id.
 */
namespace XTModel
{
    public class VERBIND
    {
        public short SOURCETABLE { get; set; }
        public int SOURCEID { get; set; }
        public short TARGETTABLE { get; set; }
        public int AUTOID { get; set; }
        public int TARGETID { get; set; }
    }
}
