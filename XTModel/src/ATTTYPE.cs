/*
 * Plain entity with a title, a description, a memo and a SUFFIXES string, and no relations.
 */
namespace XTModel
{
    public class ATTTYPE
    {
        public int AUTOID { get; set; }
        public string TITLE { get; set; }
        public string DESCRIPTION { get; set; }
        public string MEMO { get; set; }
        public string SUFFIXES { get; set; }
    }
}
