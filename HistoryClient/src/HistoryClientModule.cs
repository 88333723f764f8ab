/*
 * Registers the history module with the host: Init creates one history node UI and stores it in a
 * list that GetUIs returns, and LoadPersist and SavePersist find that entry and forward to it.
 * Most other module hooks do nothing.
 */
using HistoryClient.Controls;
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using DalteRen.Modules;

namespace HistoryClient {
	public class HistoryClientModule : IClientModule {
		protected List<IModuleUI> _uiList = new List<IModuleUI>();

		#region IClientModule members
		#region IModule members

		public void DeInit() {
		}

		public string DenyClose() {
			return string.Empty;
		}

		public IEnumerable<IModuleCommand> GetCommands() {
			return System.Linq.Enumerable.Empty<IModuleCommand>();
		}

		public string GetModuleID() {
			return "History";
		}

		public string GetModuleTitle() {
			return "History";
		}

		public IEnumerable<IModuleUI> GetUIs() {
			return _uiList;
		}

		public void HandleLogout() {
			foreach (var ctrl in _uiList) {
			}
		}

		public void HandleSessions() {

		}

		/// <summary>
		/// The view is created and kept here; GetUIs hands it to the host.
		/// </summary>
		public void Init() {
			var historyCtrl = new HistoryNodeModule();
			_uiList.Add(historyCtrl);
		}

		/// <summary>
		/// Init must run first, since on an empty list SingleOrDefault yields null and the call
		/// throws; a second Init would add another entry and make SingleOrDefault throw too.
		/// </summary>
		public void LoadPersist() {
			(_uiList.SingleOrDefault(ui => ui is HistoryNodeModule) as HistoryNodeModule).LoadPersist();
		}

		public void MainWindowLoaded() {

		}

		public void SavePersist() {
			(_uiList.SingleOrDefault(ui => ui is HistoryNodeModule) as HistoryNodeModule).SavePersist();
		}

		public void SetSessionData(object sessionData) {
		}

		#endregion IModule members
		#endregion IClientModule members
	}
}
