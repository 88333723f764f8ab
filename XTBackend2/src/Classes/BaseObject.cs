using System;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("038EDDD0-CE9E-4112-A590-03EE91E6ADB2")]
    [ComVisible(true)]
	/// <summary>
	/// Defines the <see cref="BaseObject" />
	/// </summary>
	public class BaseObject : BaseCOM, XTBackend2.Interfaces.IBaseObject
	{
		/// <summary>
		/// Defines the _state
		/// </summary>
		protected ObjectState _state;

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseObject"/> class.
		/// </summary>
		protected BaseObject()
		{
			_state = ObjectState.Browse;
		}

		/// <summary>
		/// The Cancel
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public virtual ErrInfo Cancel()
		{
			_state = ObjectState.Browse;
			return new ErrInfo();
		}

		/// <summary>
		/// The Edit
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public virtual ErrInfo Edit()
		{
			switch (_state)
			{
				// Edit is allowed only from Browse; Create stays Create so Post still creates.
				case ObjectState.Browse: _state = ObjectState.Edit;
					return new ErrInfo();
				case ObjectState.Create: 
					return new ErrInfo();
				// Reached when already in Edit.
				default: return new ErrInfo(42, "Function call only allowed in Browse Mode", 0, "");
			}
			
		}

	
		/// <summary>
		/// The Post
		/// </summary>
		/// <returns>The <see cref="ErrInfo"/></returns>
		public virtual ErrInfo Post()
		{
			// Post never persists anything here; subclasses do the work and then call this to
			// return to Browse.
			this._state = ObjectState.Browse;
			return new ErrInfo();
		}

		/// <summary>
		/// The CheckBrowse
		/// </summary>
		protected void CheckBrowse()
		{
            if (_state != ObjectState.Browse)
                throw new COMException("Function call only allowed in Browse Mode", -2147467259);
		}

		/// <summary>
		/// The CheckSetter
		/// </summary>
		/// <param name="action">The action<see cref="Action"/></param>
		protected void CheckSetter(Action action = null)
		{
            if (_state != ObjectState.Browse)
            {
                if (action != null)
                {
                    action();
                }
            }
            else
                throw new COMException("Setting not allowed in Browse mode", -2147467259);
		}

	}
}
