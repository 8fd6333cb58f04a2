/*
 * Reports whether a TCP connection to the given host and port can be opened, returning false for
 * any failure, from name resolution through connecting.
 */
using System;
using System.Net;
using System.Net.Sockets;
namespace checkpass
{
	public class can_down
	{
		public bool checkserver(string server,int port)
		{
			Socket   Socket=null;
			try
			{
				//判断能否连接到服务器端口
				IPHostEntry   HostEntry=Dns.Resolve(server);
				// Only the first resolved address is tried; an empty address list throws here and
				// ends in the catch as false.
				IPEndPoint   ipe   =   new   IPEndPoint(HostEntry.AddressList[0],port);   
				Socket   =   new   Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);   
				Socket.Blocking=true;   
				Socket.Connect(ipe);   
				if(!Socket.Connected)  
				{   
					Socket.Close();   
					return false;   
				}   
				else  
				{   
					Socket.Close();
				}
		
				return true;
		
			}
			catch
			{
				if(Socket!=null) Socket.Close();
				return false;//连结时产生异常,引发异的原因很多.
			}

		}
	}
}
