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
