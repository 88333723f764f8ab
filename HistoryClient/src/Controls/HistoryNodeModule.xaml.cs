/*
 * Exposes one history control to the module host, creating it on first use; GetUIControl hands it
 * the reference before returning it, and persisted state is loaded and saved through it.
 */
using DalteRen.Modules;

namespace HistoryClient.Controls {
	public class HistoryNodeModule : IModuleUI {
		private HistoryControl _historyControl;

		private HistoryControl Control {
			get {
				if (_historyControl == null) {
					_historyControl = new HistoryControl();
				}
				return _historyControl;
			}
		}
		#region IModuleUI Members
		public object GetUIControl(object reference, UIMode mode) {
			// Every call reuses the same control, so the latest reference replaces the earlier
			// one.
			Control.SetReference(reference);
			return Control;
		}

		public string GetUIHeader(object reference) {
			return HistoryStrings.Strings.History_Header;
		}

		public string GetUIID() {
			return "HistoryNodeModule";
		}

		UIType DalteRen.Modules.IModuleUI.GetType() {
			return UIType.Normal;
		}

		public void SaveChanges(object reference) {
		}

		internal void LoadPersist() {
			Control.LoadPersist();
		}

		internal void SavePersist() {
			Control.SavePersist();
		}

		#endregion IModuleUI Members
	}
}
