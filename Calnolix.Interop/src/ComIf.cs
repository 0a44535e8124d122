/*
 * Keeps references to a receive queue and a send queue of UsbCan.CANMsg, which the caller also
 * holds. Its worker loop raises BroadcastEvent on every pass while the receive queue is not empty.
 */
namespace Calnolix.Interop
{
	using System;
	using System.Collections.Generic;

	/// <summary>
 	/// Comif is an internal structure used for communication handling
 	/// </summary>
    internal class ComIf
    {
		public event EventHandler BroadcastEvent;

		public ComIf(ref Queue<UsbCan.CANMsg> rx, ref Queue<UsbCan.CANMsg> tx)
		{
			inQueue = rx;
			outQueue = tx;
		}

		public bool Send()
		{
			return true;
		}

		private void ComIfWorker()
		{
			while(true)
			{
				if(inQueue.Count > 0)
				{
					if(BroadcastEvent != null){
						BroadcastEvent(this, new EventArgs());
					}
				}
			}
		}

		private Queue<UsbCan.CANMsg> inQueue;
		private Queue<UsbCan.CANMsg> outQueue;
    }
}
