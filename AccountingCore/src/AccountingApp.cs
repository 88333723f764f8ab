/*
 * Computes, stores and runs deductions of hours and costs over a tree of project nodes, one
 * AccountingApp per XTApplication held in a static store. A filter is loaded from or saved to the
 * login user's XML settings, then drives both the recursive hour and cost totals and the deduction
 * command. A row in the CONFIG table acts as a shared lock naming the user who is deducting, which
 * expires two minutes after it was last set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTCore;
using XTCore.Employees;
using XTModel;
using XTDatabase;
using AccountingInterface.DataContracts;
using XTCore.Costs;
using DalteRen;
using DalteRen.Enums;
using DalteRen.DataContracts;
using System.Xml.Linq;
using System.Diagnostics;
using System.Security;

namespace AccountingCore
{
  public class AccountingApp
  {
    #region Properties
    protected static bool staticInitDone = false;

    /// <summary>
    /// Keyed by the XTApplication's hash code, so each key maps to one AccountingApp until
    /// RemoveInstance drops it.
    /// </summary>
    protected static Dictionary<int, AccountingApp> _appStore = new Dictionary<int, AccountingApp>();

    protected XTApplication _xtApp;

    public XTApplication XTApp
    {
      get { return _xtApp; }
    }
    #endregion

    #region ctor
    /// <summary>
    /// Only the exact text "Y" counts as true; a missing element or any other value gives false.
    /// </summary>
    private static bool getBoolXML(XElement xele, string tag)
    {
      xele = xele.Element(tag);
      if (xele != null)
      {
        if (xele.Value == "Y")
          return true;
        else                  
          return false;
      }
      else
        return false;
    }

    /// <summary>
    /// Returns the singleton instance of this class 
    /// for a given XTApplication object
    /// </summary>
    /// <param name="xtApp"></param>
    /// <returns></returns>
    public static AccountingApp GetInstance(XTApplication xtApp)
    {
      // The first call for an application creates and stores the instance; later calls return the
      // stored one.
      if (!_appStore.ContainsKey(xtApp.GetHashCode()))
      {
        AccountingApp acApp = new AccountingApp(xtApp);
        Init();
        _appStore.Add(xtApp.GetHashCode(), acApp);
      }
      return _appStore[xtApp.GetHashCode()];
    }

    public AccountingFilter GetFilter()
    {
      Employee emp = XTApp.LoginUser;
      // Reads the DeductSettings section; without one, the filter keeps its defaults.
      var settings =
        emp.GetEmployeeXMLSettings().Element("EmployeeSettings").Element("DeductSettings");
      var filter = new AccountingFilter();
      if (settings != null)
      try
      {
        // A missing element or unparsable value throws partway through, so fields applied before
        // the failure stay set on the returned filter.
        ApplyFilterFromXml(settings, filter);
      }
      catch(Exception ex)
      {
        Trace.TraceError("Error loading Deduct settings for " + emp.Login + ": " + ex.ToString());
      }
      return filter;
    }


    /// <summary>
    /// Removes the singleton instance of this class from the store
    /// for the provided XTApplication object.
    /// </summary>
    /// <param name="xtApp"></param>
	public static void RemoveInstance(XTApplication xtApp)
    {
      if (_appStore.ContainsKey(xtApp.GetHashCode()))
      {
        _appStore.Remove(xtApp.GetHashCode());
      }
    }
	
	  public void SaveFilter(AccountingFilter filter)
    {
      Employee emp = XTApp.LoginUser;
      XDocument foo = emp.GetEmployeeXMLSettings();
      XElement Settings = foo.Element("EmployeeSettings");
      // Any existing DeductSettings is removed before the new one is added, so the settings hold a
      // single section. If GetFilterXml throws, nothing is stored.
      XElement xele = Settings.Element("DeductSettings");
      if (xele != null)
        xele.Remove();
      XElement root = GetFilterXml(filter);
      Settings.Add(root);
      emp.StoreEmployeeXmlSetting(foo);
    }

 

    static void Init()
    {
      // Only sets the flag, the first time it runs.
      if (!staticInitDone)
      {
        staticInitDone = true;
      }
    }

    public AccountingApp(XTApplication xtApp)
    {
      _xtApp = xtApp;
    }
    #endregion

    /// <summary>
    /// Hours and costs are walked separately over the same filter, each through its own recursive
    /// pass.
    /// </summary>
    public DeductableAmount GetDeductable(AccountingFilter filter)
    {
      return new DeductableAmount
      {
        HoursDeductable = GetDeductableHours(filter),
        CostsDeductable = GetDeductableCosts(filter)
      };
    }

    internal XElement GetFilterXml(AccountingFilter filter)
    {
      var root = new XElement("DeductSettings");
      root.Add(new XElement("GenerateHTMLFile", filter.GenerateHtmlFile ? "Y" : "N"));
      root.Add(new XElement("Stylesheet", filter.XslFilePath));

      var dFilter = new XElement("DeductFilter");
      root.Add(dFilter);

      if (filter.NodeIds.Any())
      {
        foreach (int id in filter.NodeIds)
        {
          // Each ID is written with a "PR" prefix for a root node or "PK" otherwise;
          // ApplyFilterFromXml strips these two characters back off.
          var up = _xtApp.GetUserPackage((long)id);
          if (up == null)
            throw new ApplicationException("Node with ID " + id + " not found");
          string idTag = (up.IsRoot ? "PR" : "PK") + id;
          dFilter.Add(new XElement("NodeID", idTag));
        }
      }
      dFilter.Add(new XElement("DoAll", filter.AllNodes ? "Y" : "N"));
      dFilter.Add(new XElement("FullProgress", filter.OnlyFullProgressNodes ? "Y" : "N"));
      dFilter.Add(new XElement("UseSessionEndDate", filter.UseEntriesEndDate ? "Y" : "N"));
      dFilter.Add(new XElement("SessionEndDate",
        filter.UseEntriesEndDate ? filter.EntriesEndDate.ToString("yyyyMMdd") : "18991230"));
      // "0" marks no customer; ApplyFilterFromXml derives OnlyForCustomer from CustomerID being
      // greater than zero.
      dFilter.Add(new XElement("ClientID", filter.OnlyForCustomer ? filter.CustomerID.ToString() : "0"));
      var act = new XElement("DeductAction");
      root.Add(act);
      act.Add(new XElement("Step1", filter.Step1 ? "Y" : "N"));
      act.Add(new XElement("Step2", filter.Step2 ? "Y" : "N"));
      // Stored inverted: a filter that performs the deduction writes DryRun "N".
      act.Add(new XElement("DryRun", filter.PerformDeduction ? "N" : "Y"));
      act.Add(new XElement("Inverse", filter.Reverse ? "Y" : "N"));
      act.Add(new XElement("AdaptDebitHours", filter.ActionDebitToCredit ? "Y" : "N"));
      // Both adapt elements come from the same flag; only AdaptDebitHours is read back.
      act.Add(new XElement("AdaptDebiCost", filter.ActionDebitToCredit ? "Y" : "N"));
      act.Add(new XElement("ProgressTo100", filter.ActionSetToFullProgress ? "Y" : "N"));

      return root;
    }

    internal void ApplyFilterFromXml(XElement root, AccountingFilter filter)
    {
      filter.GenerateHtmlFile = getBoolXML(root, "GenerateHTMLFile");
      // The Stylesheet, DeductFilter, SessionEndDate, ClientID and DeductAction elements must
      // exist, or the Value access throws.
      filter.XslFilePath = root.Element("Stylesheet").Value;
      var dFilter = root.Element("DeductFilter");
      var ids = new List<int>();
      foreach (var xel in dFilter.Elements("NodeID"))
      {
        var sId = xel.Value;
        // Blank entries are skipped; others lose their two-character prefix before parsing.
        if (!string.IsNullOrWhiteSpace(sId))
        {
          ids.Add(Tools.IntSaveParse(sId.Substring(2)));
        }
      }
      filter.NodeIds = ids.ToArray();

      filter.AllNodes = getBoolXML(dFilter, "DoAll"); 
      filter.OnlyFullProgressNodes = getBoolXML(dFilter, "FullProgress");
      filter.UseEntriesEndDate = getBoolXML(dFilter, "UseSessionEndDate");
      filter.EntriesEndDate = DateTime.ParseExact(dFilter.Element("SessionEndDate").Value, "yyyyMMdd", null);
      filter.CustomerID = Tools.IntSaveParse(dFilter.Element("ClientID").Value);
      filter.OnlyForCustomer = filter.CustomerID > 0;
      var act = root.Element("DeductAction");
      filter.Step1 = getBoolXML(act, "Step1");
      filter.Step2 = getBoolXML(act, "Step2");
      filter.PerformDeduction = !getBoolXML(act, "DryRun");
      filter.Reverse = getBoolXML(act, "Inverse");
      filter.ActionDebitToCredit = getBoolXML(act, "AdaptDebitHours");
      filter.ActionSetToFullProgress = getBoolXML(act, "ProgressTo100");
    }

    public AccountingResult PerformDeduct(AccountingFilter filter)
    {
      if (!_xtApp.Access.HasAccountancyAccess)
        throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
      var cmd = new CommandDeduct(filter, this);
      // A real deduction goes through StoreAndExecute; a dry run calls Execute directly, and both
      // return the command's Result.
      if (filter.PerformDeduction)
        _xtApp.StoreAndExecute(cmd);
      else
        cmd.Execute();
      return cmd.Result;
    }

    public int CheckDeductLock()
    {
      // Single throws unless exactly one active CONFIG row exists. The lock counts only while its
      // timestamp is under two minutes old: set at minute 0, it returns the holder's ID at minute
      // 1.5 and 0 at minute 2.5.
      var conf = XTDatabase.XTDatabase.GetContext().CONFIG.Single(co => co.AKTIV != "N");
      if (conf.DEDUCTLOCKID != 0 && conf.DEDUCTLOCKTIMESTAMP.GetValueOrDefault().AddMinutes(2) > DateTime.UtcNow)
      {
        return conf.DEDUCTLOCKID.GetValueOrDefault();
      }
      return 0;
    }
	  
    public void SetDeductLock()
    {
      var ent = XTDatabase.XTDatabase.GetContext();
      var conf = ent.CONFIG.Single(co => co.AKTIV != "N");
      // Writes the current user and time; calling again refreshes the two-minute window.
      conf.DEDUCTLOCKID = _xtApp.LoginUser.AutoID;
      conf.DEDUCTLOCKTIMESTAMP = DateTime.UtcNow;
      ent.SaveChanges();
    }
	  
    public void ReleaseDeductLock()
    {
      var ent = XTDatabase.XTDatabase.GetContext();
      var conf = ent.CONFIG.Single(co => co.AKTIV != "N");
      // Clears only the ID; the old timestamp is left and ignored because CheckDeductLock needs a
      // nonzero ID.
      conf.DEDUCTLOCKID = 0;
      ent.SaveChanges();
    }

    protected decimal GetDeductableHours(AccountingFilter filter)
    {
      decimal deductableHours = 0;
      if (filter.AllNodes)
      {
        // With AllNodes, only projects marked Actual are summed and NodeIds is ignored.
        foreach (var p in _xtApp.GetProjects().Where(p => p.Actual))
          deductableHours += GetNodeDeductableHours(p, filter);
      }
      else
      {
        // An ID listed twice, or a node listed along with its ancestor, has its subtree counted
        // more than once.
        foreach (var nodeId in filter.NodeIds)
        {
          var node = _xtApp.GetUserPackage(nodeId);
          if (node == null)
            throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " NodeID: " + nodeId);
          deductableHours += GetNodeDeductableHours(node, filter);
        }        
      }
      return deductableHours;
    }

    protected decimal GetDeductableCosts(AccountingFilter filter)
    {
      decimal deductableCosts = 0;
      if (filter.AllNodes)
      {
        foreach (var p in _xtApp.GetProjects().Where(p => p.Actual))
          deductableCosts += GetNodeDeductableCosts(p, filter);
      }
      else
      {
        foreach (var nodeId in filter.NodeIds)
        {
          var node = _xtApp.GetUserPackage(nodeId);
          if (node == null)
            throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " NodeID: " + nodeId);
          deductableCosts += GetNodeDeductableCosts(node, filter);
        }
      }
      return deductableCosts;
    }

    internal BillType GetBillType(UserPackage node)
    {
      return node.Billtype;
    }
	  
    internal BillType GetCostBillType(UserPackage node)
    {
      return node.CostBilltype;
    }

    public static bool NodePassesFilter(UserPackage node, AccountingFilter filter)
    {
      if (filter.OnlyForCustomer)
      {
        // A node without a customer compares as -1, so it fails any customer filter with a
        // non-negative ID.
        if ((node.Customer?.AutoID ?? -1) != filter.CustomerID)
          return false;
      }
      if (filter.OnlyFullProgressNodes && node.Progress < 100)
        return false;
      return true;
    }

    /// <summary>
    /// Children are summed first. A node billed as Offered whose children have no OfferedHours then
    /// replaces that sum with its own figure. Example: offered 40, billed 10, prepared 5 with Step1
    /// gives 40 - 10 - 5 = 25.
    /// </summary>
    protected decimal GetNodeDeductableHours(UserPackage node, AccountingFilter filter)
    {
      decimal deductableHours = 0;
      var hasChildDeductableHours = false;
      foreach (var child in node.Childs)
      {
        deductableHours += GetNodeDeductableHours(child, filter);
        if (child.OfferedHours != null)
          hasChildDeductableHours = true;
      }
      if (!hasChildDeductableHours && node.Billtype == BillType.Offered)
      {
        if (node.OfferedHours != null)
        {
          // A failing node keeps only its children's sum.
          if (!NodePassesFilter(node, filter))
            return deductableHours;
          // In reverse mode the node's own value is returned and the children's sum is dropped:
          // prepared hours when only Step1 is set, otherwise billed hours.
          if (filter.Reverse)
          {
            if (!filter.Step2 && filter.Step1)
              return node.PreparedHours;
            else
              return node.BilledHours;
          }
          else
          {
            if (filter.Step1)
              deductableHours = (decimal)node.OfferedHours - node.BilledHours - node.PreparedHours;
            // Step2 without Step1 deducts the already prepared hours.
            if (!filter.Step1 && filter.Step2)
              deductableHours = node.PreparedHours;
          }
        }
      }
      // A leaf is evaluated again by its bill type; for an Offered leaf this recomputes the same
      // figure as above.
      if (!node.Childs.Any())
      {
        if (!NodePassesFilter(node, filter))
          return 0;
        if (filter.Reverse)
        {
          if (!filter.Step2 && filter.Step1)
            return node.PreparedHours;
          else
            return node.BilledHours;
        }
        if (filter.Step1)
        {
          var billtype = GetBillType(node);
          if (billtype == BillType.Offered)
            deductableHours = node.OfferedHours.GetValueOrDefault() - node.BilledHours - node.PreparedHours;
          // Session billing sums logged hours, limited to sessions whose UTC start date is on or
          // before the end date when that is enabled. Example: sessions of 3, 4 and 2 hours,
          // billed 5, prepared 1 gives 9 - 5 - 1 = 3.
          if (billtype == BillType.Session)
          {
            var nodeSessions = new List<Session>();
            if (filter.UseEntriesEndDate)
              nodeSessions.AddRange(node.Sessions.Where(sess => sess.UtcStart.Date <= filter.EntriesEndDate.Date));
            else
              nodeSessions.AddRange(node.Sessions);
            deductableHours = nodeSessions.Sum(sess => sess.Hours) - node.BilledHours - node.PreparedHours;
          }
        }
        if (!filter.Step1 && filter.Step2)
          deductableHours = node.PreparedHours;
      }

      return deductableHours;
    }

    /// <summary>
    /// Mirrors GetNodeDeductableHours using the cost fields: OfferedCost, BilledCost, PreparedCost
    /// and CostBilltype.
    /// </summary>
    protected decimal GetNodeDeductableCosts(UserPackage node, AccountingFilter filter)
    {
      decimal deductableCosts = 0;
      var hasChildDeductableCosts = false;
      foreach (var child in node.Childs)
      {
        deductableCosts += GetNodeDeductableCosts(child, filter);
        if (child.OfferedCost != null)
          hasChildDeductableCosts = true;
      }
      // Only an Offered node whose children have no OfferedCost uses its own offered cost,
      // overwriting the children's sum.
      if (!hasChildDeductableCosts && node.CostBilltype == BillType.Offered)
      {
        if (node.OfferedCost != null)
        {
          if (!NodePassesFilter(node, filter))
            return deductableCosts;
          // Reverse returns the node's prepared cost when only Step1 is set, otherwise its billed
          // cost, dropping the children's sum.
          if (filter.Reverse)
          {
            if (!filter.Step2 && filter.Step1)
              return node.PreparedCost;
            else
              return node.BilledCost;
          }
          else
          {
            if (filter.Step1)
              deductableCosts = (decimal)node.OfferedCost - node.BilledCost - node.PreparedCost;
            if (!filter.Step1 && filter.Step2)
              deductableCosts = node.PreparedCost;
          }
        }
      }
      if (!node.Childs.Any())
      {
        if (!NodePassesFilter(node, filter))
          return 0;
        if (filter.Reverse)
        {
          if (!filter.Step2 && filter.Step1)
            return node.PreparedCost;
          else
            return node.BilledCost;
        }
        if (filter.Step1)
        {
          var billtype = GetCostBillType(node);
          if (billtype == BillType.Offered)
            deductableCosts = node.OfferedCost.GetValueOrDefault() - node.BilledCost - node.PreparedCost;
          // Session billing sums NetCost of the node's costs dated on or before the end date when
          // enabled, then subtracts billed and prepared cost. Example: net costs 100 and 50,
          // billed 80, prepared 20 gives 50.
          if (billtype == BillType.Session)
          {
            var nodeCosts = new List<Cost>();
            if (filter.UseEntriesEndDate)
              nodeCosts.AddRange(node.Costs.Where(cost => cost.Date <= filter.EntriesEndDate.Date));
            else
              nodeCosts.AddRange(node.Costs);
            deductableCosts = nodeCosts.Sum(cost => cost.NetCost) - node.BilledCost - node.PreparedCost;
          }
        }
        // Step2 without Step1 deducts the prepared cost.
        if (!filter.Step1 && filter.Step2)
          deductableCosts = node.PreparedCost;
      }
      return deductableCosts;
    }
  }
}
