using System;

namespace TeldaVia.OpcServer
{
	/// <summary>
	/// Interface für Update-Command
	/// </summary>
	internal interface IUpdateNotification
	{
		/// <summary>
		/// Raised through RaiseUpdateEvent to announce changes to listeners.
		/// </summary>
		event EventHandler<EventArgs> UpdateEvent;

		void RaiseUpdateEvent();
	}
}
