using System;
using System.Runtime.InteropServices;

namespace XTBackend2.Classes
{
	/// <summary>
	/// Defines the <see cref="Contact" />
	/// </summary>
	[Guid("51CFC6C4-3921-4E82-A830-D905BE691813")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [ComVisible(true)]
	public class Contact : BaseObject, XTBackend2.Interfaces.IContact
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Contact"/> class.
		/// </summary>
		public Contact()
		{
			
		}

		// Contacts are kept in memory only: nothing of them reaches the server.
		public int AutoID { get; } = -1;
		public string PreName { get; set; }
		public string SurName { get; set; }
		public Customer Company { get; private set; }
		public string Department { get; set; }
		public string Phone { get; set; }
		public string Fax { get; set; }
		public string Mail { get; set; }
		public string Mobile { get; set; }

		public ErrInfo Delete()
		{
			return new ErrInfo(42, "Not supported");
		}

		public ErrInfo SetCompany(Customer customer)
		{
			Company = customer;
			return new ErrInfo();
		}

		/// <summary>
		/// The Cancel
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public override ErrInfo Cancel()
		{
			return base.Cancel();
		}

		/// <summary>
		/// The Edit
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public override ErrInfo Edit()
		{
			return base.Edit();
		}

		/// <summary>
		/// The Post
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public override ErrInfo Post()
		{
			return base.Post();
		}
	}
}
