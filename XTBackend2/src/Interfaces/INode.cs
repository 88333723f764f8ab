/*
 * Declares the COM-visible dual contract for one node in a tree. A node has a Parent, Childs and a
 * Path, carries dates plus hour and cost figures with lock flags, and links to sessions, costs, a
 * customer, employees, contacts, groups and attachments. Actions return an ErrInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using XTBackend2.Classes;
using XTBackend2.Interfaces;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
    Guid("1654E70B-8328-48A0-9EF5-08B3B96C3240"),
    InterfaceType(InterfaceIsDual)]
    public interface INode: IBaseObject
    {
        //methods
        [DispId(101)]
        ErrInfo Edit();

        [DispId(102)]
        ErrInfo Post();

        [DispId(103)]
        ErrInfo Cancel();

        // properties
        [DispId(201)]
        int AutoID { get; }

        /// <summary>
        /// Parent has no setter; SetParent and MoveTo are the members here that take a parent node.
        /// </summary>
        [DispId(202)]
        Node Parent { get; }

        [DispId(203)]
        NodeList Childs { get; }

        [DispId(204)]
        String Title { get; set; }

        [DispId(301)]
        DateTime Startdate { get; set; }

        [DispId(302)]
        DateTime Targetdate { get; set; }

        [DispId(303)]
        double OfferedHours { get; set; }

        [DispId(304)]
        double DebitHours { get; set; }

        [DispId(305)]
        double CreditHours { get; }

        [DispId(306)]
        bool DebitLock { get; set; }

        [DispId(307)]
        bool CreditLock { get; set; }

        [DispId(308)]
        Single Progress { get; }

        [DispId(309)]
        ISessionList Sessions { get; }

        [DispId(310)]
        String Description { get; set; }

        [DispId(311)]
        ErrInfo AddSession(ISession session);

        /// <summary>
        /// FHidden keeps ReloadSessions out of object browsers while leaving it callable.
        /// </summary>
        [DispId(312), TypeLibFunc(FHidden)]
        void ReloadSessions();

        [DispId(313), TypeLibFunc(FHidden)]
        void ReloadChilds();

        /// <summary>
        /// FRestricted also keeps SetParent and Refresh away from macro-language callers.
        /// </summary>
        [DispId(314), TypeLibFunc(FRestricted | FHidden)]
        void SetParent(Node parent);

        [DispId(315), TypeLibFunc(FRestricted | FHidden)]
        void Refresh(int autoId);

        [DispId(316)]
        ErrInfo AddChild(Node node);

        [DispId(317)]
        Customer Customer { get;}

        [DispId(318)]
        ErrInfo SetCustomer(Customer customer);

        [DispId(319)]
        EmployeeList PICs { get; }

        [DispId(320)]
        ErrInfo LinkPIC(Employee employee);

        [DispId(321)]
        ErrInfo RemovePIC(Employee employee);

        [DispId(322)]
        ContactList Contacts { get; }

        [DispId(323)]
        ErrInfo LinkContact(Contact contact);

        [DispId(324)]
        ErrInfo RemoveContact(Contact contact);

        [DispId(325)]
        ErrInfo Delete();

        /// <summary>
        /// The ref parameter lets the implementation put a different Node object in the caller's
        /// variable, and COM exports it as a by-reference argument.
        /// </summary>
        [DispId(326)]
        ErrInfo CopyNode(ref Node node);

        [DispId(327)]
        ErrInfo MoveTo(Node newParent);

        [DispId(328)]
        ErrInfo SetFinish(Boolean finish);

        [DispId(329)]
        double CalculatedHours { get; set; }

        [DispId(330)]
        string Memo { get; set; }

        [DispId(331)]
        bool Finished { get; }

        [DispId(332)]
        int Billtype { get; set; }

        [DispId(333)]
        double PreparedHours { get; }

        [DispId(334)]
        double BilledHours { get; }

        [DispId(335)]
        bool Billed { get; }

        /// <summary>
        /// IndexerName renames this string indexer from Item to UserField, so COM clients see a
        /// parameterized UserField property.
        /// </summary>
        [IndexerName("UserField")]
        [DispId(336)]
        string this[object id] { get; set; }

        [DispId(337)]
        ErrInfo LinkGroup(Group group);

        [DispId(338)]
        int NodeState { get; set; }

        [DispId(339), TypeLibFunc(FHidden)]
        void ReloadCosts();

        [DispId(340)]
        ICostList Costs { get; }

        /// <summary>
        /// The cost members use decimal, which COM carries as a DECIMAL, while the hour members use
        /// double.
        /// </summary>
        [DispId(341)]
        decimal NetCost { get; }

        [DispId(342)]
        decimal GrossCost { get; }
        
        [DispId(343)]
        decimal DebitCost { get; set; }

        [DispId(344)]
        decimal CalculatedCost { get; set; }

        [DispId(345)]
        decimal OfferedCost { get; set; }

        /// <summary>
        /// CostBillType is a short while the hour-side Billtype (DispId 332) is an int, so COM
        /// exposes a 16-bit and a 32-bit integer.
        /// </summary>
        [DispId(346)]
        short CostBillType { get; set; }

        [DispId(347)]
        bool DebitCostLock { get; set; }

        [DispId(348)]
        bool NetCostLock { get; set; }

        [DispId(349)]
        decimal PreparedCost { get; }

        [DispId(350)]
        decimal BilledCost { get; }

        /// <summary>
        /// AddCost and AddSession take interfaces (ICost, ISession), so any COM object implementing
        /// them can be passed, while AddChild and SetCustomer take concrete classes.
        /// </summary>
        [DispId(351)]
        ErrInfo AddCost(ICost cost);

        [DispId(352)]
        IEmployee Responsible { get; set; }

        [DispId(353)]
        Attachments Attachments { get; }

        [DispId(354)]
        ErrInfo MoveAttachment(IAttachment attachment, INode target);

        [DispId(355)]
        bool WebAccess { get; set; }

        [DispId(356)]
        void SetFullProgress();

        /// <summary>
        /// The members TreeHasSessions through Path, DispIds 357 to 364, are all read-only.
        /// </summary>
        [DispId(357)]
        bool TreeHasSessions { get; }

        [DispId(358)]
        DateTime TreeFirstSessionDate { get; }

        [DispId(359)]
        DateTime TreeLastSessionDate { get; }

        [DispId(360)]
        string ProjectNumber { get; set; }

        [DispId(361)]
        DateTime LastEditDate { get; }

        [DispId(362)]
        int TreeNodeCount { get; }

        [DispId(363)]
        int TreeSessionCount { get; }

        [DispId(364)]
        string Path { get; }
    }
}
