using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
namespace checkpass
{
	public class can_down
	{
		public bool checkadmin(string server,int port)
		{
			Encoding   ASCII=Encoding.ASCII;   
			string   Get="GET / HTTP/1.1\r\nHost:"+server+" \r\nConnection:Close\r\n\r\n";  
			Byte[]   ByteGet   =   ASCII.GetBytes(Get);   
			Socket   Socket=null;
			try
			{
				//判断能否连接到服务器端口
				IPHostEntry   HostEntry=Dns.Resolve(server);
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
