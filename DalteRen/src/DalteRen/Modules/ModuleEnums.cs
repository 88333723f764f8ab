namespace DalteRen.Modules
{
    /// <summary>
    /// The values count from 0 in declaration order. Inserting or reordering a member changes the
    /// numbers of those after it.
    /// </summary>
    public enum CommandType
    {
        CommandBar, CommandOnSinglePackage, Context, DataControlMenu, Edit, Form, Local_MultipleNodes, Local_SingleNode, Menu, Session, StaffContext, TypeButton
    }

    public enum UIType
    {
        Admin, Main, None, Normal, PropertyInPropertyGrid2, SmallTab, SubjectEditor
    }

    public enum UIMode
    {
        Change, ContentView, Create, Read, ReadOnly
    }

    public enum IconType
    {
        BitmapImage, IconImage, Image, Picto, Uri, none, session, subject
    }
}
