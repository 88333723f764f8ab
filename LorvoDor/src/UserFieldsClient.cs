/*
 * Client module that offers its small property tab only when the licence taker's name contains
 * "welridor" in any case or is exactly "Test"; otherwise it exposes no UIs, and most lifecycle
 * hooks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.Modules;
using static XTViewModel.VMTools;

namespace LorvoDor
{
	public class UserFieldsClient : IClientModule
	{
		private PropertyTabUI _smallTabUI = new PropertyTabUI();
		private List<IModuleUI> _UIs = new List<IModuleUI>();

		public void DeInit()
		{
		}

		public string DenyClose()
		{
			return string.Empty;
		}

		public IEnumerable<IModuleCommand> GetCommands()
		{
			return Enumerable.Empty<IModuleCommand>();
		}

		public string GetModuleID()
		{
			return "TALDATECUserFields";
		}

		public string GetModuleTitle()
		{
			return "TALDATECUserFields";
		}

		public IEnumerable<IModuleUI> GetUIs()
		{
			return _UIs;
		}

		public void HandleLogout()
		{
		}

		public void HandleSessions()
		{
		}

		public void Init()
		{
      var licenceTaker = Licence.LicenceTaker;
      if (licenceTaker.ToLower().Contains("welridor") || licenceTaker.Equals("Test"))
        _UIs.Add(_smallTabUI);
		}

		public void LoadPersist()
		{
		}

		public void MainWindowLoaded()
		{

		}

		public void SavePersist()
		{

		}

		public void SetSessionData(object sessionData)
		{
			// Session data is passed on, which also creates the shared server client, only when
			// Init added the tab.
			if( _UIs.Any() )
				FufCurrentServer.SetSessionData(sessionData);
		}
	}
}
