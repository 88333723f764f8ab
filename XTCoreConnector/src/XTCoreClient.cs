/*
 * CoreClient implements IXT on top of one XTApplication per instance, and hands that same object
 * to its package, employee and customer clients so they all share its login, access rules and
 * settings. Login or AutoLogin sets the session user that the user-settings methods read. Changes
 * run as command objects, either through XTCallHelper.ExecuteCommand or through StoreAndExecute.
 * Session and customer reads return Clone results of the core objects. Several methods trace the
 * request, then log any exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using XTCore;
using XTCore.Access;
using XTCore.Commands;
using XTCore.ConClasses;
using XTCore.Encryption;
using XTCore.Settings;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Setup;
using XTUpdate;

namespace XTCoreConnector
{
	public class CoreClient : IXT
	{
		EmployeeClient employeeClient;
		/// <summary>
		/// Field initializers run before the constructor body, so this XTApplication is constructed
		/// before XTApplication.BasicInit is called.
		/// </summary>
		private XTApplication _app = new XTApplication();
		private PackageClient _PackageMethods;
		/// <summary>
		/// Built lazily on the first GetCustomerMethods call, unlike the package and employee
		/// clients, which the constructor builds.
		/// </summary>
		private ICustomerMethods _customerClient;

		public CoreClient()
		{
			// BasicInit is static and runs again for each CoreClient created, before the helper
			// clients receive _app.
			XTApplication.BasicInit();

			_PackageMethods = new PackageClient( _app );
			employeeClient = new EmployeeClient( _app );
		}

		public object GetApplication()
		{
			return _app;
		}

		public ICollection<string> GetLoginList()
		{
			// Read from the static AccessControl, so the result does not depend on whether this
			// instance is logged in.
			return AccessControl.LoginList;
		}

		public int Login( string login, string password )
		{
			return _app.Login( login, password );
		}

		public void Logout()
		{
			_app.Logout();
		}

		public IEmployeeMethods GetEmployeeMethods()
		{
			return employeeClient;
		}

		public IPackageMethods GetPackageMethods()
		{
			return _PackageMethods;
		}

		public ICustomerMethods GetCustomerMethods()
		{
			if( _customerClient is null )
				_customerClient = new CustomerClient( _app );

			return _customerClient;
		}

		public ICollection<SessionData> GetDailySessions( DateTime day )
		{
			Trace.TraceInformation( "Requesting DailySessions for " + day.ToShortDateString() );
			List<SessionData> result = new List<SessionData>();
			try
			{
				// Each element is cast to SessionData and its Clone result is collected; `throw;`
				// below keeps the original stack trace after the error is logged.
				foreach( var s in _app.GetDailySessions( day ) )
				{
					result.Add( ((SessionData)s).Clone() );
				}
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( "Returning " + result.Count.ToString() + " Sessions " );
			return result;
		}

		public AccessGlobalData GetGlobalAccess()
		{
			Trace.TraceInformation( "Requesting Global Access" );
			var AccessGlobal = new AccessGlobalData();
			try
			{
				// Replaces the placeholder created above; if this call throws, the exception is
				// rethrown and the placeholder is never returned.
				AccessGlobal = _app.Access.GetDataContract();
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( "Returning Global Access" );
			return AccessGlobal;
		}

		public bool HasPassword( string login )
		{
			return AccessControl.HasPassword( login );
		}

		public void SetPassword( string login, string newPw )
		{
			// Unlike HasPassword, which asks AccessControl directly, the password change is run as
			// a command bound to _app.
			XTCallHelper.ExecuteCommand( EmployeeSetPasswordCommand.Create, _app, login, newPw, _app, false );
		}

		public UserSettingsData GetUserSettings()
		{
			Trace.TraceInformation( ": Requesting user settings" );
			// With no logged-in user this returns null rather than throwing; otherwise the settings
			// of this session, which SaveUserSettings changes.
			var result = _app?.LoginUser == null ? null : _app.Settings.UserSettings.SharedSettings;
			Trace.TraceInformation( " Returning user settings " );

			return result;
		}

		public void SaveUserSettings( UserSettingsData settings )
		{
			Trace.TraceInformation( " Saving user settings" );
			// Requires a logged-in user: there is no null check here as in GetUserSettings, and
			// LoginUser is also dereferenced for the trace message.
			_app.Settings.SaveUserSettings( _app.LoginUser, settings );
			Trace.TraceInformation( "Sucessfully saved user settings for user " + _app.LoginUser.SurName );
		}


		public void RenewPackageMethods()
		{

		}

		public GlobalSettingsData GetGlobalSettings()
		{
			return _app.Settings.GlobalSettings;
		}

		public void SaveGlobalSettings( GlobalSettingsData settings )
		{
			_app.Settings.SaveGlobalSettings( settings );
		}

		public string GetLastCommandHeader()
		{
			return _app.LastCommandHeader;
		}

		public void UndoLastCommand( short actionID )
		{
			_app.UndoLastCommand( actionID );
		}

		public string GetServerVersion()
		{
			// Reports the version of the assembly that contains this class.
			var assembly = Assembly.GetExecutingAssembly();
			return assembly.GetName().Version.ToString();
		}

		public int AutoLogin( string windowsUserName, string domain )
		{
			return _app.AutoLogin( windowsUserName, domain );
		}

		public LicenceData GetLicence()
		{
			LicenceData result = new LicenceData();
			// The returned object is the new LicenceData filled from the XTLicence singleton, not
			// the singleton reference itself.
			InterfaceTools.CloneForType( (LicenceData) XTLicence.Instance, result );

			return result;
		}

		public ICollection<SessionData> GetDailySessions( DateTime day, int employeeID )
		{
			// Unlike the one-argument overload, this goes through CallHelper.CallFunction and
			// writes no trace.
			var coreSessions = CallHelper.CallFunction( _app.GetDailySessions, day, employeeID );
			return coreSessions.Select<Session, SessionData>( coreSession => { return ((SessionData)coreSession).Clone(); } ).ToList<SessionData>();
		}

		public void Init()
		{

		}

		public UpdateResult GetUpdateState( string currentVersion )
		{
			var result = new UpdateResult();
			// Starts as actual, so an equal or higher local Revision returns that
			// state with no AvailableVersion set.
			result.State = UpdateState.actual;

			XTUpdateManager um = new XTUpdateManager();
			// A missing key gives null, and null concatenated with "/xtupdatestate.xml" yields
			// just "/xtupdatestate.xml".
			string httpUpdateFolder = ConfigurationManager.AppSettings["HttpUpdateFolder"];
			httpUpdateFolder += "/xtupdatestate.xml";
			XTUpdateState us = um.GetUpdateStateFromURI( httpUpdateFolder );

			// A failed fetch of the update state yields connectionProblem before any version
			// is parsed, so a bad or unreachable "HttpUpdateFolder" never reaches the Version
			// constructors.
			if( us.connectionProblem )
			{
				result.State = UpdateState.connectionProblem;
				return result;
			}

			//version is typed "4.9.2.193" to get the last number (193) we need the Revision.
			Version current = new Version( currentVersion );
			Version availablVersion = new Version( us.availableVersion );

			if( current.Revision < availablVersion.Revision )
			{
				result.State = UpdateState.updateAvailable;
				result.AvailableVersion = us.availableVersion;
			}

			return result;
		}

		public IUpdateSource GetUpdateSource()
		{
			// A new UpdateSourceCore is created on each call.
			return new UpdateSourceCore();
		}

		public bool CheckPw( string password )
		{
			return _app.Access.CheckPassword( password );
		}

		public void AddCostCategory( CostCategoryData category )
		{
			// Add, edit and delete share this pattern and differ only in the command factory
			// passed in.
			XTCallHelper.ExecuteCommand( CostCategoryAddCommand.Create, _app, category, _app );
		}

		public void EditCostCategory( CostCategoryData category )
		{
			XTCallHelper.ExecuteCommand( CostCategoryEditCommand.Create, _app, category, _app );
		}

		public void DeleteCostCategory( CostCategoryData category )
		{
			XTCallHelper.ExecuteCommand( CostCategoryDeleteCommand.Create, _app, category, _app );
		}

		public string GetServerConnection()
		{
			// Static setting, the same for every CoreClient instance.
			return XTSettings.DBPath;
		}

		public void RawDBInit()
		{
			// Nothing calls it; the schema is created and upgraded by XTDatabase.Init.
			throw new NotSupportedException();
		}

		[Obsolete]
		public XTBaseData.DataContracts.FilterData GetFilterOptions()
		{
			return XTCore.Log.Log.BaseFilter();
		}

		public ICollection<XTBaseData.DataContracts.LogData> GetLogEntries(XTBaseData.DataContracts.FilterData filter)
		{
			// The filter is handed to the static log query through CallHelper, and the result is
			// returned unchanged.
			var coreLogs = CallHelper.CallFunction(XTCore.Log.Log.GetFilteredLogs, filter);
			return coreLogs;
		}
	}

	/// <summary>
	/// Customer operations on the XTApplication handed in by CoreClient; reads return Clone results
	/// and changes go through StoreAndExecute with a command object.
	/// </summary>
	class CustomerClient : ICustomerMethods
	{
		private XTApplication _app;
		public CustomerClient( XTApplication app )
		{
			_app = app;
		}

		public ICollection<CustomerData> GetCustomers()
		{
			List<CustomerData> result = new List<CustomerData>();
			Trace.TraceInformation( " Get Clients" );
			try
			{
				// Replaces the empty list only when the query succeeds; on failure the error is
				// logged and rethrown.
				result = ( ConCustomer.GetAllCustomers( _app ).Select( cli => cli.Clone() ).ToList() );
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( " Returning " + result.Count.ToString() + " Customers " );
			return result;
		}

		public AccessEntityData GetAccessColumns()
		{
			Trace.TraceInformation( " Get Customer Columns" );
			AccessEntityData result = null;
			try
			{
				result = _app.Access.CustomerColumns.GetDataContract();
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}

			Trace.TraceInformation( " Customer Columns delivered" );
			return result;
		}

		public void EditCustomer( CustomerData customer, IEnumerable<WageData> wages )
		{
			// customer.AutoID is read before the try, so a null customer throws here without being
			// logged by the catch below.
			Trace.TraceInformation( " Edit Customer " + customer.AutoID );
			try
			{
				_app.StoreAndExecute( new CustomerEditCommand( _app, customer, wages ) );
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( "Edit Customer Done" );
		}

		public void DeleteCustomer( int customerID )
		{
			Trace.TraceInformation( " Delete Customer: " + customerID );
			try
			{
				_app.StoreAndExecute( new CustomerDeleteCommand( _app, customerID ) );
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( " Delete Customer Done" );
		}

		public int AddCustomer( CustomerData newCustomer, IEnumerable<WageData> wages )
		{
			Trace.TraceInformation( "Add Customer" );
			try
			{
				_app.StoreAndExecute( new CustomerAddCommand( _app, newCustomer, wages ) );
			}
			catch( Exception e )
			{
				Trace.TraceError( e.ToString() );
				throw;
			}
			Trace.TraceInformation( "Add Customer Done" );
			// Reads AutoID from newCustomer after the command has run, so whatever value the
			// command leaves there is what the caller receives.
			return newCustomer.AutoID;
		}

		[Obsolete]
		public void SetCustomerWages( int customerID, IEnumerable<WageData> wages )
		{
			// Wages are written together with the customer, through AddCustomer and EditCustomer.
			throw new NotSupportedException();
		}

		public ICollection<WageData> GetCustomerWages( int customerID )
		{
			// Looked up through the static Customer.GetCustomer, not through _app.
			var customer = Customer.GetCustomer( customerID );

			// A null lookup result yields an empty list instead of an exception.
			if( customer is null )
				return new List<WageData>();

			// The lambda lets CallHelper.CallFunction wrap the GetWages call on the customer found
			// above.
			var result = CallHelper.CallFunction( () => { return customer.GetWages(); } );

			return result;
		}
	}
}
