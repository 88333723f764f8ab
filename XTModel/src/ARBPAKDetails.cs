/*
 * Entity with a memo, an RTF memo and ten free user text fields, kept apart from ARBPAK and
 * reached through the virtual ARBPAK reference that ARBPAK mirrors with its ARBPAKDetails
 * property.
 */
namespace XTModel
{
    public class ARBPAKDetails
    {
        public int ARBEITSPAKETID { get; set; }
        public string MEMO { get; set; }
        public string USERTEXT1 { get; set; }
        public string USERTEXT2 { get; set; }
        public string USERTEXT3 { get; set; }
        public string USERTEXT4 { get; set; }
        public string USERTEXT5 { get; set; }
        public string USERTEXT6 { get; set; }
        public string USERTEXT7 { get; set; }
        public string USERTEXT8 { get; set; }
        public string USERTEXT9 { get; set; }
        public string USERTEXT10 { get; set; }
        public string RTFMEMO { get; set; }

        public virtual ARBPAK ARBPAK { get; set; }
    }
}
