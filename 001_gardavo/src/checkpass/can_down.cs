/*
 * Tests whether a TCP connection to a host and port can be opened, returning false on any failure.
 */
using System;
using System.Web;
using System.Net;
using System.Net.Sockets;
namespace checkpass
{
	public class can_down
	{
		public bool checkserver( string  server, int port  )
		{
			Socket clientSock=null;
			try
			{
				// Only the first resolved address is tried, and the socket is closed on every
				// path.
				IPAddress addr=Dns.Resolve(server).AddressList[0];
				IPEndPoint rep    = new IPEndPoint(addr, port);
				clientSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				clientSock.Blocking=true;
				clientSock.Connect(rep);
				if(!clientSock.Connected)
				{
				
					clientSock.Close();
					return false;
				}
				clientSock.Close();
				return true;
			}
			catch
			{
				if(clientSock!=null) clientSock.Close();
				return false;
			}


		}
	}

}
