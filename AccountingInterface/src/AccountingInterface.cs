/*
 * Defines the shared contract for an accounting and deduction service: a service address constant,
 * generated localized caption strings, the data contracts exchanged with the service, and two
 * parallel interfaces. A caller fills an AccountingFilter and passes it to GetDeductables, which
 * answers with a DeductableAmount, or to DeductNode, which answers with an AccountingResult
 * holding export bytes. The filter can also be loaded with GetFilter and stored with SaveFilter.
 * IAccountingMethods lists these operations plus three lock calls without a handle;
 * IAccountingService exposes the same operations over WCF, each with an extra leading int handle.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Resources;
using System.Globalization;

using AccountingInterface.DataContracts;


namespace AccountingInterface
{
public class Constants
{
	/// <summary>
	/// Because this is a const, its value is compiled into every assembly that reads it, so
	/// changing it only takes effect after those assemblies are rebuilt.
	/// </summary>
	public const string ServiceAdressSuffix = "Accounting/";
}


namespace Strings
{
	/// <summary>
	/// Generated resource accessor; each property name must match a key in the embedded Strings
	/// resource file, and hand edits are lost if the class is regenerated.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	public class Strings {
		
		/// <summary>
		/// Starts as null and is created on the first read of ResourceManager, then reused for
		/// every later lookup.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		
		/// <summary>
		/// While this stays null, GetString uses the current thread's CurrentUICulture; once set,
		/// the chosen culture applies to every lookup below.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Strings() {
		}
		
		/// <summary>
		///   Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					// The base name must equal the embedded resource's full name, or the first
					// GetString call throws MissingManifestResourceException.
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AccountingInterface.Strings.Strings", typeof(Strings).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Overrides the current thread's CurrentUICulture property for all
		///   resource lookups using this strongly typed resource class.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				// The field is static, so assigning a culture here changes captions for all
				// threads and callers in the process, not just the caller.
				resourceCulture = value;
			}
		}
		
		/// <summary>
		/// Each caption property passes its own name as the key; GetString returns null when that
		/// key is absent for both the selected culture and the neutral fallback.
		/// </summary>
		public static string Caption_AccountingCosts {
			get {
				return ResourceManager.GetString("Caption_AccountingCosts", resourceCulture);
			}
		}
		
		public static string Caption_AccountingHours {
			get {
				return ResourceManager.GetString("Caption_AccountingHours", resourceCulture);
			}
		}
		
		public static string Caption_AtBillingForEffort {
			get {
				return ResourceManager.GetString("Caption_AtBillingForEffort", resourceCulture);
			}
		}
		
		public static string Caption_DeductableCosts {
			get {
				return ResourceManager.GetString("Caption_DeductableCosts", resourceCulture);
			}
		}
		
		public static string Caption_DeductableHours {
			get {
				return ResourceManager.GetString("Caption_DeductableHours", resourceCulture);
			}
		}
		
		public static string Caption_DeductionFor {
			get {
				return ResourceManager.GetString("Caption_DeductionFor", resourceCulture);
			}
		}
		
		public static string Caption_DeductThereoff {
			get {
				return ResourceManager.GetString("Caption_DeductThereoff", resourceCulture);
			}
		}
		
		public static string Caption_DryRun {
			get {
				return ResourceManager.GetString("Caption_DryRun", resourceCulture);
			}
		}
		
		public static string Caption_EntriesUntil {
			get {
				return ResourceManager.GetString("Caption_EntriesUntil", resourceCulture);
			}
		}
		
		public static string Caption_ExportFilename {
			get {
				return ResourceManager.GetString("Caption_ExportFilename", resourceCulture);
			}
		}
		
		public static string Caption_ItemsUntil {
			get {
				return ResourceManager.GetString("Caption_ItemsUntil", resourceCulture);
			}
		}
		
		public static string Caption_OnlyForCustomer {
			get {
				return ResourceManager.GetString("Caption_OnlyForCustomer", resourceCulture);
			}
		}
		
		public static string Caption_OnlyFullProgressNodes {
			get {
				return ResourceManager.GetString("Caption_OnlyFullProgressNodes", resourceCulture);
			}
		}
		
		public static string Caption_RevertDeduct {
			get {
				return ResourceManager.GetString("Caption_RevertDeduct", resourceCulture);
			}
		}
		
		public static string Caption_SelectedNodes {
			get {
				return ResourceManager.GetString("Caption_SelectedNodes", resourceCulture);
			}
		}
		
		public static string Caption_SetDebitToCredit {
			get {
				return ResourceManager.GetString("Caption_SetDebitToCredit", resourceCulture);
			}
		}
		
		public static string Caption_SetProgressToFull {
			get {
				return ResourceManager.GetString("Caption_SetProgressToFull", resourceCulture);
			}
		}
		
		public static string Caption_Step1 {
			get {
				return ResourceManager.GetString("Caption_Step1", resourceCulture);
			}
		}
		
		public static string Caption_Step1AndStep2 {
			get {
				return ResourceManager.GetString("Caption_Step1AndStep2", resourceCulture);
			}
		}
		
		public static string Caption_Step2 {
			get {
				return ResourceManager.GetString("Caption_Step2", resourceCulture);
			}
		}
		
		public static string Header_Accounting {
			get {
				return ResourceManager.GetString("Header_Accounting", resourceCulture);
			}
		}
		
		public static string Header_Deduct {
			get {
				return ResourceManager.GetString("Header_Deduct", resourceCulture);
			}
		}
		
		public static string Phrase_AccountingLocked {
			get {
				return ResourceManager.GetString("Phrase_AccountingLocked", resourceCulture);
			}
		}
	}
}
}


namespace AccountingInterface.DataContracts
{
/// <summary>
/// The DataContractSerializer sends each [DataMember] property under its property name, so renaming
/// or removing one changes the wire format and breaks exchange with peers built from the old
/// contract.
/// </summary>
[DataContract]
public class AccountingFilter
{
	/// <summary>
	/// These fields are protected so derived classes can read or set the stored values directly
	/// instead of going through the virtual accessors; the fields are not serialized themselves,
	/// only the properties that wrap them.
	/// </summary>
	protected decimal _hoursAmount;
	protected decimal _totalHours;
	protected decimal _costsAmount;
	protected decimal _totalCosts;
	protected bool _generateHtmlFile;

	[DataMember]
	public string SettingsName { get; set; }

	[DataMember]
	public int[] NodeIds { get; set; }

	[DataMember]
	public bool AllNodes { get; set; }

	[DataMember]
	public bool Reverse { get; set; }

	[DataMember]
	public bool PerformDeduction { get; set; }

	[DataMember]
	public bool OnlyForCustomer { get; set; }

	[DataMember]
	public int CustomerID { get; set; }

	[DataMember]
	public bool Step1 { get; set; }

	[DataMember]
	public bool Step2 { get; set; }

	[DataMember]
	public bool UseEntriesEndDate { get; set; }

	/// <summary>
	/// Uninitialized, this is DateTime.MinValue, and it is serialized whether or not
	/// UseEntriesEndDate is set.
	/// </summary>
	[DataMember]
	public DateTime EntriesEndDate { get; set; }

	[DataMember]
	public bool LastMonth { get; set; }

	[DataMember]
	public bool LastWeek { get; set; }

	[DataMember]
	public string XslFilePath { get; set; }

	[DataMember]
	public bool OnlyFullProgressNodes { get; set; }

	[DataMember]
	public bool ActionDebitToCredit { get; set; }

	[DataMember]
	public bool ActionSetToFullProgress { get; set; }

	/// <summary>
	/// Because the property is virtual and is the serialized member, serializing a derived instance
	/// calls the override's getter, and deserializing calls its setter.
	/// </summary>
	[DataMember]
	public virtual decimal HoursAmount { get { return _hoursAmount; } set { _hoursAmount = value; } }

	[DataMember]
	public decimal TotalHours { get { return _totalHours; } set { _totalHours = value; } }

	[DataMember]
	public virtual decimal CostsAmount { get { return _costsAmount; } set { _costsAmount = value; } }

	[DataMember]
	public decimal TotalCosts { get { return _totalCosts; } set { _totalCosts = value; } }

	[DataMember]
	public bool Active { get; set; }

	/// <summary>
	/// Like HoursAmount and CostsAmount, this goes through its virtual accessors, so a subclass
	/// override decides the value that is sent and received.
	/// </summary>
	[DataMember]
	public virtual bool GenerateHtmlFile { get { return _generateHtmlFile; } set { _generateHtmlFile = value; } }
}



/// <summary>
/// Returned by DeductNode; the export is passed as a raw byte array, so any text encoding or file
/// format is left to the sender and receiver.
/// </summary>
[DataContract]
public class AccountingResult
{
    /// <summary>
    /// Export data
    /// </summary>
    [DataMember]
    public byte[] ExportData { get; set; }
}



/// <summary>
/// Returned by GetDeductables with separate hour and cost figures, in the same decimal type the
/// filter uses for its amounts.
/// </summary>
[DataContract]
public class DeductableAmount
{
	[DataMember]
	public decimal HoursDeductable { get; set; }

	[DataMember]
	public decimal CostsDeductable { get; set; }
}
}
namespace AccountingInterface
{
/// <summary>
/// Mirrors IAccountingService one to one but without the int handle parameter, so an implementation
/// of this interface takes no per-call handle.
/// </summary>
public interface IAccountingMethods
{
	AccountingResult DeductNode(AccountingFilter filter);
	DeductableAmount GetDeductables(AccountingFilter filter);
	int CheckDeductLock();
	void SetDeductLock();
	void ReleaseDeductLock();
	AccountingFilter GetFilter();
	void SaveFilter(AccountingFilter filter);
}


namespace WcfInterfaces
{
/// <summary>
/// WCF does not allow overloaded operation names in a contract unless OperationContract.Name is
/// set, so each method here must keep a unique name.
/// </summary>
[System.ServiceModel.ServiceContract()]
public interface IAccountingService
{
	/// <summary>
	/// No operation sets IsOneWay, so every call is request-reply; even the void lock and save
	/// operations block until the service responds or faults.
	/// </summary>
	[System.ServiceModel.OperationContract]
	AccountingResult DeductNode(int handle, AccountingFilter filter);

	[System.ServiceModel.OperationContract]
	DeductableAmount GetDeductables(int handle, AccountingFilter filter);

	/// <summary>
	/// Only the int result is defined here; the meaning of its values is left to the
	/// implementation.
	/// </summary>
	[System.ServiceModel.OperationContract]
	int CheckDeductLock(int handle);

	[System.ServiceModel.OperationContract]
	void SetDeductLock(int handle);

	[System.ServiceModel.OperationContract]
	void ReleaseDeductLock(int handle);

	/// <summary>
	/// GetFilter and SaveFilter take and return the same AccountingFilter contract, so a filter can
	/// be read, changed by the caller and written back.
	/// </summary>
	[System.ServiceModel.OperationContract]
	AccountingFilter GetFilter(int handle);

	[System.ServiceModel.OperationContract]
	void SaveFilter(int handle, AccountingFilter filter);
}
}
}
