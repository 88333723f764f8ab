namespace AttachmentStrings
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings
    {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings()
        {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("AttachmentsInterface.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        public static string Caption_AddAttachment
        {
            get
            {
                return ResourceManager.GetString("Caption_AddAttachment", resourceCulture);
            }
        }
        
        public static string Caption_AddSuffix
        {
            get
            {
                return ResourceManager.GetString("Caption_AddSuffix", resourceCulture);
            }
        }
        
        public static string Caption_CancelEdit
        {
            get
            {
                return ResourceManager.GetString("Caption_CancelEdit", resourceCulture);
            }
        }
        
        public static string Caption_CheckedOutBy
        {
            get
            {
                return ResourceManager.GetString("Caption_CheckedOutBy", resourceCulture);
            }
        }
        
        public static string Caption_DeleteAttachment
        {
            get
            {
                return ResourceManager.GetString("Caption_DeleteAttachment", resourceCulture);
            }
        }
        
        public static string Caption_DeleteUploadedFile
        {
            get
            {
                return ResourceManager.GetString("Caption_DeleteUploadedFile", resourceCulture);
            }
        }
        
        public static string Caption_EditAttachment
        {
            get
            {
                return ResourceManager.GetString("Caption_EditAttachment", resourceCulture);
            }
        }
        
        public static string Caption_FileSize
        {
            get
            {
                return ResourceManager.GetString("Caption_FileSize", resourceCulture);
            }
        }
        
        public static string Caption_FileType
        {
            get
            {
                return ResourceManager.GetString("Caption_FileType", resourceCulture);
            }
        }
        
        public static string Caption_FinishEdit
        {
            get
            {
                return ResourceManager.GetString("Caption_FinishEdit", resourceCulture);
            }
        }
        
        public static string Caption_LocalFilePath
        {
            get
            {
                return ResourceManager.GetString("Caption_LocalFilePath", resourceCulture);
            }
        }
        
        public static string Caption_OpenAttachment
        {
            get
            {
                return ResourceManager.GetString("Caption_OpenAttachment", resourceCulture);
            }
        }
        
        public static string Caption_RemoveSuffix
        {
            get
            {
                return ResourceManager.GetString("Caption_RemoveSuffix", resourceCulture);
            }
        }
        
        public static string Caption_SaveAttachment
        {
            get
            {
                return ResourceManager.GetString("Caption_SaveAttachment", resourceCulture);
            }
        }
        
        public static string Caption_StartEdit
        {
            get
            {
                return ResourceManager.GetString("Caption_StartEdit", resourceCulture);
            }
        }
        
        public static string Caption_StorageTime
        {
            get
            {
                return ResourceManager.GetString("Caption_StorageTime", resourceCulture);
            }
        }
        
        public static string Caption_Suffixes
        {
            get
            {
                return ResourceManager.GetString("Caption_Suffixes", resourceCulture);
            }
        }
        
        public static string Caption_UploadNewVersion
        {
            get
            {
                return ResourceManager.GetString("Caption_UploadNewVersion", resourceCulture);
            }
        }
        
        public static string Caption_VersionComment
        {
            get
            {
                return ResourceManager.GetString("Caption_VersionComment", resourceCulture);
            }
        }
        
        public static string Caption_Versions
        {
            get
            {
                return ResourceManager.GetString("Caption_Versions", resourceCulture);
            }
        }
        
        public static string Error_AttachmentCheckedOut
        {
            get
            {
                return ResourceManager.GetString("Error_AttachmentCheckedOut", resourceCulture);
            }
        }
        
        public static string Header_Attachment
        {
            get
            {
                return ResourceManager.GetString("Header_Attachment", resourceCulture);
            }
        }
        
        public static string Header_Attachments
        {
            get
            {
                return ResourceManager.GetString("Header_Attachments", resourceCulture);
            }
        }
        
        public static string Header_AttachmentTypeCreate
        {
            get
            {
                return ResourceManager.GetString("Header_AttachmentTypeCreate", resourceCulture);
            }
        }
        
        public static string Header_AttachmentTypeDelete
        {
            get
            {
                return ResourceManager.GetString("Header_AttachmentTypeDelete", resourceCulture);
            }
        }
        
        public static string Header_AttachmentTypeEdit
        {
            get
            {
                return ResourceManager.GetString("Header_AttachmentTypeEdit", resourceCulture);
            }
        }
        
        public static string Header_EmployeeAttachments
        {
            get
            {
                return ResourceManager.GetString("Header_EmployeeAttachments", resourceCulture);
            }
        }
        
        public static string Header_FileTypes
        {
            get
            {
                return ResourceManager.GetString("Header_FileTypes", resourceCulture);
            }
        }
        
        public static string Header_SessionAttachments
        {
            get
            {
                return ResourceManager.GetString("Header_SessionAttachments", resourceCulture);
            }
        }
        
        public static string Phrase_DeleteUploadedFile
        {
            get
            {
                return ResourceManager.GetString("Phrase_DeleteUploadedFile", resourceCulture);
            }
        }
        
        public static string Phrase_EnterSuffix
        {
            get
            {
                return ResourceManager.GetString("Phrase_EnterSuffix", resourceCulture);
            }
        }
        
        public static string Phrase_IncludeParentNodes
        {
            get
            {
                return ResourceManager.GetString("Phrase_IncludeParentNodes", resourceCulture);
            }
        }
    }
}
