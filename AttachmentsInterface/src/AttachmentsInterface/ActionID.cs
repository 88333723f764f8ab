/*
 * Numeric action identifiers for creating, editing and deleting attachment types and for
 * attachment operations, with consecutive values from 4800 to 4811.
 */
namespace AttachmentsInterface
{
    public enum ActionID
    {
        
        ACTION_ATTACHMENTTYPECREATE = 4800,
        ACTION_ATTACHMENTTYPEEDIT = 4801,
        ACTION_ATTACHMENTTYPEDELETE = 4802,
        ACTION_ATTACHMENTADD = 4803,
        ACTION_ATTACHMENTDELETE = 4804,
        ACTION_ATTACHMENTEDITINFO = 4805,
        ACTION_ATTACHMENTLOCK = 4806,
        ACTION_ATTACHMENTNEWVERSION = 4807,
        ACTION_ATTACHMENTCHECKOUT = 4808,
        ACTION_ATTACHMENTCANCELEDIT = 4809,
        ACTION_ATTACHMENTFINISHEDIT = 4810,

        ACTION_ATTACHMENT = 4811,
    }
}
