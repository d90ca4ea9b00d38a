using System;


namespace Talrotro.Util {

	/// <summary>
	/// Delegate for ending an async operation.
	/// </summary>
	public delegate void EndDelegate(IAsyncResult ar);
		
}
