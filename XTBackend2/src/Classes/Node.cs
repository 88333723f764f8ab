using AttachmentsViewModel;
using AttachmentsViewModel.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using XTBackend2.Helper;
using XTBackend2.Interfaces;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTViewModel;
using XTViewModel.VMCommand;
using ObjectState = XTBackend2.Helper.ObjectState;

namespace XTBackend2.Classes
{
	/// <summary>
	///     Stellt einen Knoten in der Baumstruktur eines Auftrags dar.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("E942567A-E3C5-4ECE-81C4-CD913C9CDED3")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	public class Node : BaseObject, INode, IBaseObject
	{
		#region Private members

		private UINode _data;

		private BelriLio.DataContracts.NodeFields _fields;
		private NodeList _children;
		private Node _parent;
		private ISessionList _sessionList;
		private Customer _customer;
		private EmployeeList _employeeList;
		private ContactList _contactList;
		private ICostList _costList;
		private Attachments _attachments;

		#endregion

		#region Constructor

		/// <summary>
		///     Erstellt eine neue Instanz.
		/// </summary>
		public Node()
			: this(null)
		{
			// Only the public constructor starts in the Create state, so that Post runs the create
			// command. Nodes wrapping existing data keep the base class's initial state.
			_state = ObjectState.Create;
		}

		/// <summary>
		///     Erstellt eine neue Instanz anhand eines UINodes.
		/// </summary>
		/// <param name="data">UINode-Objekt.</param>
		internal Node(UINode data = null)
		{
			// A node built without data gets an empty package with AutoID -1. AddChild relies on
			// this value to tell a new node from an existing one.
			_data = data ?? new UINode(new PackageData { AutoID = -1, Actual = true }, new PackageLists(), 0);
		}

		#endregion

		#region Public properties

		/// <summary>
		///     Gibt die eindeutige ID des Auftrags in der Datenbank zurück.
		/// </summary>
		public int AutoID => _data.Package.AutoID;

		/// <summary>
		///     Gibt das UINode-Objekt zurück.
		/// </summary>
		public UINode UINodeData
		{
			get { return _data; }
			private set { _data = value; }
		}

		/// <summary>
		///     Ruft den Titel des Knotens ab oder legt ihn fest.
		/// </summary>
		public string Title
		{
			get { return _data.Title; }
			set
			{
				CheckSetter(() =>
				{
					_data.Package.Caption = value;
				});
			}
		}

		/// <summary>
		///     Gibt die Unterknoten des Knotens zurück.
		/// </summary>
		public NodeList Childs
		{
			get
			{
				// ReSharper disable once InvertIf
				if (_children == null)
				{
					// The node is marked as expanded before the list is built; the list is built
					// from this node's data, and expanding it may load the children on demand.
					_data.IsExpanded = true;
					_children = new NodeList(_data);
				}
				return _children;
			}
		}

		/// <summary>
		///     Gibt den übergeordneten Knoten des Knotens zurück.
		///     Für den obersten Knoten ist der Wert None.
		/// </summary>
		public Node Parent
		{
			get
			{
				if (_parent == null)
					_parent = _data.Parent == null ? null : new Node(_data.Parent);
				return _parent;
			}
		}

		/// <summary>
		///     Gibt den verantwortlichen Kunden des Knotens zurück.
		/// </summary>
		public Customer Customer
		{
			get
			{
				if (_customer == null)
					_customer = new Customer(_data.ListData.Customer);
				return _customer;
			}
		}

		/// <summary>
		///     Gibt die durchgeführten Arbeiten zurück, aus denen sich der Fortschritt zusammensetzt
		/// </summary>
		public ISessionList Sessions
		{
			get
			{
				// ReSharper disable once InvertIf
				if (_sessionList == null)
				{
					_sessionList = new SessionList(_data);
				}
				return _sessionList;
			}
		}

		/// <summary>
		///     Gibt Informationen zu den Verantwortlichen des Knotens zurück.
		/// </summary>
		public EmployeeList PICs
		{
			get
			{
				if (_employeeList == null)
				{
					_employeeList = new EmployeeList(_data.ListData.Employees.Select(ed => new UIEmployee(ed)));
				}
				return _employeeList;
			}
		}

		/// <summary>
		///     Gibt Informationen zu den mit diesem Knoten verlinkten Ansprechpartnern zurück.
		/// </summary>
		public ContactList Contacts
		{
			get
			{
				if (_contactList == null)
				{
					_contactList = new ContactList();
				}
				return _contactList;
			}
		}

		/// <summary>
		///     Gibt die Kosteneinträge des Knotens zurück.
		/// </summary>
		public ICostList Costs
		{
			get
			{
				// ReSharper disable once InvertIf
				if (_costList == null)
				{
					_costList = new CostList(_data.Costs);
				}
				return _costList;
			}
		}

		/// <summary>
		///     Gibt die Summe aller im Baum darunterliegenden Kosten zurück.
		/// </summary>
		public decimal PreparedCost => _data.Package.PreparedCost;

		/// <summary>
		///     Gibt die Summe aller abgerechneter Kosten des Baums unter dem Knoten zurück.
		/// </summary>
		public decimal BilledCost => _data.Package.BilledCost;

		/// <summary>
		///     Gibt den Attachment-Container zurück
		/// </summary>
		public Attachments Attachments
		{
			get
			{
				if (_attachments == null)
				{
					_attachments = new Attachments(_data.Package.AutoID, DataType.Package, AttachmentsCurrentServer.Instance().Server.GetNodeAttachmentInfos(_data.Package.AutoID, false).Select(ai => UIAttachmentInfo.GetForData(ai)));
				}
				return _attachments;
			}
		}

		/// <summary>
		///     Gibt an, ob es Arbeiten im Baum unter dem Knoten gibt
		/// </summary>
		public bool TreeHasSessions => CurrentBackend.CurrentServer.Instance().PackageMethods.GetPackageTree(_data.Package.AutoID, 420000, false).SelectMany(pl => pl.Sessions).Any();

		/// <summary>
		///     Gibt das Erstelldatum der ersten Arbeit im Baum unter diesem Knoten zurück
		/// </summary>
		public DateTime TreeFirstSessionDate => CurrentBackend.CurrentServer.Instance().PackageMethods.GetPackageTree(AutoID, 420000, false).SelectMany(pl => pl.Sessions).Select(se => new UISession(se)).OrderBy(se => se.Session.Date.Date + se.Session.StartTime.TimeOfDay).ToList().First().Date;

		/// <summary>
		///     Gibt das Erstelldatum der letzten Arbeit im Baum unter diesem Knoten zurück
		/// </summary>
		public DateTime TreeLastSessionDate => CurrentBackend.CurrentServer.Instance().PackageMethods.GetPackageTree(AutoID, 420000, false).SelectMany(pl => pl.Sessions).Select(se => new UISession(se)).OrderBy(se => se.Session.Date.Date + se.Session.StartTime.TimeOfDay).ToList().Last().Date;

		/// <summary>
		///     Gibt das Enddatum der letzten Arbeit im Baum unter diesem Knoten zurück
		///     Wenn die Arbeit kein Enddatum hat, wird DateTime.MinValue zurückgegeben
		/// </summary>
		public DateTime LastEditDate => CurrentBackend.CurrentServer.Instance().PackageMethods.GetPackageTree(AutoID, 420000, false).SelectMany(pl => pl.Sessions).Select(se => new UISession(se)).OrderBy(se => se.Session.Date.Date + se.Session.StartTime.TimeOfDay).ToList().Last().End ?? DateTime.MinValue;

		/// <summary>
		///     Gibt die Anzahl der direkten Unterknoten dieses Knotens zurück
		///     Falls der Knoten selbst keine Unterknoten hält, wird 0 zurückgegeben
		/// </summary>
		public int TreeNodeCount => _data.HasChildren ? _data.Childs.Count : 0;

		/// <summary>
		///     Gibt die gesamte Anzahl von Arbeiten im Baum unter dem Knoten zurück
		/// </summary>
		public int TreeSessionCount => _data.Sessions.Count;

		/// <summary>
		///     Ruft die Stunden aus geleisteten Arbeiten an diesem und allen Unterknoten ab.
		/// </summary>
		public double CreditHours => Convert.ToDouble(_data.Package.CreditHours);

		/// <summary>
		///     Ruft den Fortschritt des Knotens ab.
		/// </summary>
		public float Progress => _data.Package.Progress;

		/// <summary>
		///     Ruft ab, ob der Knoten fertiggestellt ist.
		/// </summary>
		public bool Finished => _data.Package.Progress >= 100;

		/// <summary>
		///     Ruft die vom Projektleiter gesetzten Stunden für diesen Knoten ab.
		/// </summary>
		public double PreparedHours => Convert.ToDouble(_data.Package.PreparedHours);

		/// <summary>
		///     Ruft die Stunden, die diesem Kunden in Rechnung gestellt werden sollen, ab.
		/// </summary>
		public double BilledHours => Convert.ToDouble(_data.Package.BilledHours);

		/// <summary>
		///     Ruft den Wert ab, welcher angibt, ob der Knoten abgerechnet ist.
		/// </summary>
		public bool Billed => _data.Package.IsBilled;

		/// <summary>
		///     Ruft das set-Kostenwert für diesen Knoten ab.
		/// </summary>
		public decimal NetCost => _data.Package.NetCost;

		/// <summary>
		///     Ruft das vorgesehene Kostenpauschale für diesen Knoten ab.
		/// </summary>
		public decimal GrossCost => _data.Package.GrossCost;

		/// <summary>
		///     Ruft das Startdatum des Knotens ab oder legt es fest.
		/// </summary>
		public DateTime Startdate
		{
			// A missing date is returned as DateTime.MinValue, so a COM client that cannot handle
			// a nullable date still gets a value.
			get { return _data.Package.StartDate.GetValueOrDefault(DateTime.MinValue); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.StartDate = value;
					});
			}
		}

		/// <summary>
		///     Ruft das Zieldatum des Knotens ab oder legt es fest.
		/// </summary>
		public DateTime Targetdate
		{
			get { return _data.Package.TargetDate.GetValueOrDefault(DateTime.MinValue); }
			set
			{
				CheckSetter(() =>
				{
					_data.Package.TargetDate = value;
				});
			}
		}

		/// <summary>
		///     Ruft die Vorgabestunden des Knotens ab oder legt sie fest.
		/// </summary>
		public double DebitHours
		{
			get { return Convert.ToDouble(_data.Package.DebitHours); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.DebitHours = Convert.ToDecimal(value);
					});
			}
		}

		/// <summary>
		///     Ruft ab, ob ein Benutzer die Vorgabestunden des Knotens ändern kann.
		/// </summary>
		public bool DebitLock
		{
			get { return Convert.ToBoolean(_data.Package.DebitLock); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.DebitLock = Convert.ToBoolean(value);
					});
			}
		}

		/// <summary>
		///     Ruft ab, ob die vorberechneten Kostenpauschalen für diesen Knoten geändert werden darf.
		/// </summary>
		public bool CreditLock
		{
			get { return Convert.ToBoolean(_data.Package.CreditLock); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CreditLock = Convert.ToBoolean(value);
					});
			}
		}

		/// <summary>
		///     Ruft die Beschreibung ab oder legt sie fest.
		/// </summary>
		public string Description
		{
			get { return _data.Package.Description; }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.Description = value;
					});
			}
		}

		/// <summary>
		///     Ruft die errechneten Stunden des Knotens ab oder legt sie fest.
		/// </summary>
		public double CalculatedHours
		{
			get { return Convert.ToDouble(_data.Package.CalculatedHours); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CalculatedHours = Convert.ToDecimal(value);
					});
			}
		}

		/// <summary>
		///     Ruft die Notiz ab oder legt sie fest.
		/// </summary>
		public string Memo
		{
			get { return _data.Memo; }
			set
			{
				CheckSetter(() =>
					{
						_data.Memo = value;
					});
			}
		}

		/// <summary>
		///     Ruft die Art der Abrechnung ab oder legt sie fest.
		/// </summary>
		public int Billtype
		{
			get { return Convert.ToInt32(_data.Package.Billtype); }
			set
			{
				CheckSetter(() =>
					{
						// The int is cast to the enum without a range check, so any value is
						// stored as given.
						_data.Package.Billtype = (BillType)value;
					});
			}
		}

		/// <summary>
		///     Ruft den Status des Knotens ab oder legt ihn fest.
		/// </summary>
		public int NodeState
		{
			get { return Convert.ToInt32(_data.Package.NodeState); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.NodeState = (NodeState)value;
					});
			}
		}

		/// <summary>
		///     Ruft die Kostenvorgabe des Knotens ab oder legt sie fest.
		/// </summary>
		public decimal DebitCost
		{
			get { return _data.Package.DebitCost; }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.DebitCost = value;
					});
			}
		}

		/// <summary>
		///     Ruft die errechneten Kosten des Knotens ab oder legt sie fest.
		/// </summary>
		public decimal CalculatedCost
		{
			get { return Convert.ToDecimal(_data.Package.CalculatedCost); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CalculatedCost = value;
					});
			}
		}

		/// <summary>
		///     Ruft das angebotene Kostenpauschale für diesen Knoten ab oder legt es fest.
		/// </summary>
		public decimal OfferedCost
		{
			get { return Convert.ToDecimal(_data.Package.OfferedCost); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.OfferedCost = value;
					});
			}
		}

		/// <summary>
		///     Ruft die Kostenabrechnungsart ab oder legt sie fest.
		/// </summary>
		public short CostBillType
		{
			get { return (short)_data.Package.CostBilltype; }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CostBilltype = (BillType)value;
					});
			}
		}

		/// <summary>
		///     Ruft ab, ob der Kostenvorgabewert durch Benutzer geändert werden kann.
		/// </summary>
		public bool DebitCostLock
		{
			get { return _data.Package.CostDebitLock; }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CostDebitLock = value;
					});
			}
		}

		/// <summary>
		///     Ruft ab, ob der set-Kostenwert durch Benutzer geändert werden kann.
		/// </summary>
		public bool NetCostLock
		{
			get { return _data.Package.CostCreditLock; }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.CostCreditLock = value;
					});
			}
		}

		/// <summary>
		///     Ruft die Stunden ab oder legt sie fest, die aus einem Angebot an den Kunden hervorgehen.
		/// </summary>
		public double OfferedHours
		{
			// A missing offered-hours value reads as 0.
			get { return Convert.ToDouble(_data.Package.OfferedHours ?? decimal.Zero); }
			set
			{
				CheckSetter(() =>
					{
						_data.Package.OfferedHours = Convert.ToDecimal(value);
					});
			}
		}

		/// <summary>
		///     Ruft den für diesen Knoten verantwortlichen Mitarbeiter ab oder legt ihn fest.
		/// </summary>
		public IEmployee Responsible
		{
			// If no employee matches ResponsibleID, the wrapper is built around null rather than
			// returning null.
			get { return new Employee(VMTools.Default.AllEmployees.FirstOrDefault(e => e.Employee.AutoID == _data.Package.ResponsibleID)); }
			set
			{
				CheckSetter(() =>
					{
						// The setter stores only the AutoID of the given employee.
						_data.Package.ResponsibleID = value.AutoID;
					});
			}
		}

		/// <summary>
		///     Ruft ab oder legt fest, ob der Knoten im Web- bzw. Kunden-Center sichtbar ist.
		/// </summary>
		public bool WebAccess
		{
			get { return _data.WebVisible; }
			set
			{
				CheckSetter(() =>
					{
						_data.WebVisible = value;
					});
			}
		}

		public string ProjectNumber
		{
			get { return _data.Package.ProjectNo; }
			set { CheckSetter(() => { _data.Package.ProjectNo = value; }); }
		}

		#endregion

		#region Public methods

		/// <summary>
		///     Gibt das UserField an der gegebenen ID zurück.
		/// </summary>
		/// <param name="id">ID des gesuchten Userfields</param>
		/// <returns>Wert des Userfields</returns>
		public string this[object id]
		{
			get
			{
				// All failures, including a null id, are swallowed, and the caller gets null
				// exactly as for an unknown key.
				try
				{
					if (_fields == null)
					{
						// The fields are fetched once and then cached for the life of this object.
						// If the server returns null, nothing is cached, so the next read asks
						// again.
						_fields = LorvoDor.FufCurrentServer.Server.GetNodeFields(_data.Package.AutoID);
						if (_fields == null)
						{
							return null;
						}
					}

					// The id is matched by its exact runtime type, so only int and string keys are
					// recognised; other numeric types such as long or short fall through and
					// return null. An id of 0, "0" or "AdditionalInfo" selects the same field, and
					// 1, "1" or "ArticleNr" selects the other.
					if (id.GetType() == typeof(int))
						switch ((int)id)
						{
							case 0:
								return _fields.AdditionalInfo;

							case 1:
								return _fields.ArticleNr;
						}
					if (id.GetType() == typeof(string))
						switch ((string)id)
						{
							case "0":
							case "AdditionalInfo":
								return _fields.AdditionalInfo;

							case "1":
							case "ArticleNr":
								return _fields.ArticleNr;
						}
				}
				catch (Exception)
				{
				}

				return null;
			}
			set
			{
				CheckSetter(() =>
					{
						try
						{
							if (_fields == null)
							{
								// When the server has no fields for this node, an empty container
								// is created so the value can be set. It is written back only by
								// Post.
								_fields = LorvoDor.FufCurrentServer.Server.GetNodeFields(_data.Package.AutoID);
								if (_fields == null)
								{
									_fields = new BelriLio.DataContracts.NodeFields();
								}
							}

							// An unknown key or a failure is ignored silently, and the setter
							// gives no signal that nothing changed.
							if (id.GetType() == typeof(int))
								switch ((int)id)
								{
									case 0:
										_fields.AdditionalInfo = value;
										break;

									case 1:
										_fields.ArticleNr = value;
										break;
								}
							if (id.GetType() == typeof(string))
								switch ((string)id)
								{
									case "0":
									case "AdditionalInfo":
										_fields.AdditionalInfo = value;
										break;

									case "1":
									case "ArticleNr":
										_fields.ArticleNr = value;
										break;
								}
						}
						catch (Exception)
						{
						}
					});
			}
		}

		/// <summary>
		///     Fügt dem Knoten einen Unterknoten hinzu.
		/// </summary>
		/// <param name="node">Der hinzuzufügende Unterknoten.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo AddChild(Node node)
		{
			var ei = new ErrInfo();
			CheckBrowse();
			try
			{
				// An AutoID of -1 marks a node that has not been stored yet, as set by the
				// parameterless constructor. Such a node is created under this parent; any other
				// node is moved here instead.
				if (node.AutoID == -1)
				{
					// The new node gets read and edit access, its path is set to this node's path
					// plus a backslash separator, and its parent link is set before Post, so the
					// create command stores it in the right place.
					node.UINodeData.ListData.AccessPackage.HasEditAccess = node.UINodeData.ListData.AccessPackage.HasReadAccess = true;
					node.UINodeData.ListData.PackagePath = _data.PathText + "\\";
					node.UINodeData.Parent = _data;

					ei = node.Post();
				}
				else
				{
					UIApplication.ExecuteCommand(new PackageMoveCommandUI(_data, node.UINodeData, true, Dispatcher.CurrentDispatcher));
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			// The cached child list is dropped and the tree is reloaded, so the next read of
			// Childs builds a fresh list that includes the added or moved node. On an exception
			// the method returns before this point, so the cache stays as it was.
			_children = null;
			_data.RefreshWithChilds();
			return ei;
		}

		/// <summary>
		///     Löscht den Knoten
		/// </summary>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo Delete()
		{
			CheckBrowse();

			try
			{
				UIApplication.ExecuteCommand(new PackageDeleteCommandUI(_data));
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			_children = null;
			return new ErrInfo();
		}

		/// <summary>
		///     Bereitet den Knoten auf die Aktualisierung der AutoID vor.
		/// </summary>
		/// <param name="autoId">Die AutoID des Knotens.</param>
		public void Refresh(int autoId)
		{
			_data.Package.AutoID = autoId;
		}

		/// <summary>
		///     Aktualisiert die Unterknotenliste
		/// </summary>
		public void ReloadChilds()
		{
			_data.IsExpanded = true;
			_children = new NodeList(_data);
		}

		/// <summary>
		///     Aktualisiert die Arbeitsliste
		/// </summary>
		public void ReloadSessions()
		{
			_data.Refresh(false, false);
		}

		/// <summary>
		///     Aktualisiert die Kostenliste
		/// </summary>
		public void ReloadCosts()
		{
			_costList = new CostList(_data.Costs);
		}

		/// <summary>
		///     Schließt den Knoten ab.
		/// </summary>
		/// <param name="finish">Ist der Knoten abzuschließen?</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo SetFinish(bool finish)
		{
			CheckBrowse();

			try
			{
				UIApplication.ExecuteCommand(new PackageFinishCommandUI(_data, finish));
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Setzt den Fortschritt des Knotens auf 100%.
		/// </summary>
		public void SetFullProgress()
		{
			CheckBrowse();

			try
			{
				UIApplication.ExecuteCommand(new PackageSetProgressCommandUI(_data, 100));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		///     Fügt der Arbeitsliste eine Arbeit hinzu.
		/// </summary>
		/// <param name="session">Die hinzuzufügende Arbeit.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo AddSession(ISession session)
		{
			CheckBrowse();

			try
			{
				// The session is cast to the concrete Session type and wrapped in a new UISession.
				// A session with AutoID -1 is added to this package; any other session is moved
				// here.
				var s = new UISession((session as Session).UISession.Session);
				if (session.AutoID == -1)
				{
					// the new session is posted to this node, not to its placeholder node
					(session as Session).UISession.XTNode = _data;
					return session.Post();
				}
				else
				{
					UIApplication.ExecuteCommand(new SessionMoveCommandUI(new List<UISession> { s }, _data));
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Setzt den verantwortlichen Kunden des Auftrags.
		/// </summary>
		/// <param name="customer">Neuer Kunde.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo SetCustomer(Customer customer)
		{
			CheckBrowse();

			try
			{
				_data.ListData.Customer = customer.CustomerData;
				_customer = null;
				UIApplication.ExecuteCommand(new PackageEditCommandUI(_data, false, false));
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Verlinkt den verantwortlichen Mitarbeiter mit dem Knoten.
		/// </summary>
		/// <param name="employee">Der Mitarbeiter.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo LinkPIC(Employee employee)
		{
			CheckBrowse();

			try
			{
				// The link is skipped when the employee is already present, so linking twice
				// stores no duplicate and sends no command. The cached PIC list is cleared only
				// when something changed.
				if (!_data.ListData.Employees.Any(e => e.AutoID == employee.AutoID))
				{
					_data.ListData.Employees.Add(employee.UIEmployee.Employee);
					UIApplication.ExecuteCommand(new PackageEditCommandUI(_data, false, false));
					_employeeList = null;
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Entfernt die Verlinkung des verantwortlichen Mitarbeiters mit dem Knoten.
		/// </summary>
		/// <param name="employee">Der Mitarbeiter.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo RemovePIC(Employee employee)
		{
			CheckBrowse();

			try
			{
				// Removing an employee that is not linked does nothing and still returns success.
				EmployeeData ed = _data.ListData.Employees.FirstOrDefault(e => e.AutoID == employee.AutoID);
				if (ed != null)
				{
					_data.ListData.Employees.Remove(ed);
					UIApplication.ExecuteCommand(new PackageEditCommandUI(_data, false, false));
					_employeeList = null;
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Verlinkt den Ansprechpartner mit dem Knoten.
		/// </summary>
		/// <param name="contact">Der Ansprechpartner.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo LinkContact(Contact contact)
		{
			return new ErrInfo(42, "Not supported");
		}

		/// <summary>
		///     Entfernt die Verlinkung des Ansprechpartners mit dem Knoten.
		/// </summary>
		/// <param name="contact">Der Ansprechpartner.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo RemoveContact(Contact contact)
		{
			return new ErrInfo(42, "Not supported");
		}

		/// <summary>
		///     Kopiert den Auftrag inklusive Unterstrukturen als neuen Knoten.
		/// </summary>
		/// <param name="node">Ausgabe des neuen Knotens.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo CopyNode(ref Node node)
		{
			CheckBrowse();
			// The out node is replaced before the copy starts, so on failure the caller gets an
			// empty node in the Create state.
			node = new Node();
			try
			{
				// The copy is placed under this node's own parent, and the new node is then loaded
				// by the ID the command reports.
				PackageCopyCommandUI pac = new PackageCopyCommandUI(_data.Parent, _data, true, Dispatcher.CurrentDispatcher);
				UIApplication.ExecuteCommand(pac);
				node = new Node(UINode.GetUINodeByID(pac.CopyID));
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Verschiebt diesen Knoten zum neuen Parent (Drag & Drop).
		/// </summary>
		/// <param name="newParent">Knoten, zu dem verschoben wird.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo MoveTo(Node newParent)
		{
			CheckBrowse();
			try
			{
				UIApplication.ExecuteCommand(new PackageMoveCommandUI(newParent.UINodeData, _data, true, Dispatcher.CurrentDispatcher));
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Verlinkt die Gruppe mit dem Knoten.
		/// </summary>
		/// <param name="group">Die Gruppe.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo LinkGroup(Group group)
		{
			CheckBrowse();

			try
			{
				if (!_data.ListData.Groups.Any(g => g.AutoID == group.GroupData.AutoID))
				{
					_data.ListData.Groups.Add(group.GroupData);
					UIApplication.ExecuteCommand(new PackageEditCommandUI(_data, false, false));
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		///     Fügt der Kostentabelle einen Eintrag hinzu.
		/// </summary>
		/// <param name="cost">Der hinzuzufügende Eintrag.</param>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public ErrInfo AddCost(ICost cost)
		{
			CheckBrowse();

			try
			{
				var c = cost as Cost;
				if (c.UICost.Cost.AutoID == -1)
				{
					c.UICost.UINode = _data;
					return c.Post();
				}
				else
				{
					UIApplication.ExecuteCommand(new CostMoveCommandUI(new List<UICost> { c.UICost }, _data));
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			return new ErrInfo();
		}

		/// <summary>
		/// Verschiebt das Attachment
		/// </summary>
		/// <param name="attachment">Zu bearbeitende Attachment</param>
		/// <param name="target">Ziel-Node</param>
		/// <returns>ErrorDaten</returns>
		public ErrInfo MoveAttachment(IAttachment attachment, INode target)
		{
			return new ErrInfo(42, "Not supported");
		}

		#endregion

		#region INode Members

		/// <summary>
		///     Verschiebt den Knoten unter den angegebenen übergeordneten Knoten.
		/// </summary>
		/// <param name="parent">Übergeordneter Knoten.</param>
		public void SetParent(Node parent)
		{
			CheckBrowse();
			// CheckBrowse is also called inside MoveTo. Failures are turned into an exception here
			// because this method returns nothing to carry an ErrInfo.
			var ei = MoveTo(parent);
			if (ei.ErrNo != 0)
			{
				throw new ApplicationException(ei.ErrDescr);
			}
		}

		#endregion

		#region IBaseObject Members

		/// <summary>
		///     Setzt den Status des Knotens auf Edit.
		/// </summary>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public override ErrInfo Edit()
		{
			// Edit access is checked before the base state change, so a node without edit access
			// never enters the Edit state.
			if (!_data.ListData.AccessPackage.HasEditAccess)
			{
				return new ErrInfo(42, CommonStrings.Strings.Error_Access);
			}
			return base.Edit();
		}

		/// <summary>
		///     Überträgt den Knoten in die Datenbank.
		/// </summary>
		/// <returns>Ergebnis als ErrInfo.</returns>
		public override ErrInfo Post()
		{
			try
			{
				// Only the Edit and Create states trigger a command here; in any other state
				// nothing is written for the node itself, but user fields loaded through the
				// indexer are still saved and base.Post still runs.
				if (_state == ObjectState.Edit)
				{
					UIApplication.ExecuteCommand(new PackageEditCommandUI(_data, false, false));
				}
				else if (_state == ObjectState.Create)
				{
					UIApplication.ExecuteCommand(new PackageCreateCommandUI(_data));
				}

				// User fields are held apart from the package and are saved only if the indexer
				// has loaded or set them, so a plain property edit never touches them. Saving uses
				// the AutoID after the create command has run, so for a new node the ID assigned
				// by the create step is the one used.
				if (_fields != null)
				{
					LorvoDor.FufCurrentServer.Server.SaveNodeFields(_data.Package.AutoID, _fields);
				}
			}
			catch (Exception exc)
			{
				return BackendTools.AssignExceptionToErrInfo(exc, 42);
			}
			// base.Post runs only after both writes have succeeded; an exception returns early
			// with error 42 and leaves the object state unchanged.
			var ei = base.Post();

			// The node and its parent are reloaded because the parent's aggregated values, such as
			// hours and costs summed over the tree, can change when a child is created or edited.
			_data.RefreshData(false, false);
			_data.Parent?.RefreshData(false, false);

			return ei;
		}

		#endregion

		/// <summary>
		/// Gibt den absoluten Pfad des Nodes im System an
		/// </summary>
		public string Path
		{
			get { return _data.PathText; }
		}

		string INode.this[object id]
		{
			get { return this[id]; }
			set { this[id] = value; }
		}
	}
}
