/*
 * Static helpers that resolve a host string to an IP address, trying a literal address first and
 * then DNS. They can also wrap the result in an endpoint or a string, create TCP stream sockets,
 * and report whether the OS supports IPv6.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace WELRIFEN
{
	// @cond InternalIgnorable
	public class SocketUtilities
	{
		public SocketUtilities()
		{
			
		}
		
		static public IPAddress CreateIPAddressByAddress(String address)
		{
			IPAddress ipAddr;
			
			try
			{
				// A literal address skips DNS. Otherwise the first resolved address is used, and
				// any exception or empty result gives null.
				if(!IPAddress.TryParse(address, out ipAddr))
				{
					IPHostEntry ipEntry = Dns.GetHostEntry(address);	// dns
					if (ipEntry.AddressList.Length > 0)
						ipAddr = ipEntry.AddressList[0];
					else
						ipAddr = null;
				}
			}
			catch
			{
				ipAddr = null;
			}
			return ipAddr;
		}

		static public IPEndPoint CreateEndPointByAddress(String address, int port)
		{
			IPAddress ipAddress = CreateIPAddressByAddress(address);
			return (ipAddress == null) ? null : new IPEndPoint(ipAddress, port);
		}
		
		static public System.Net.Sockets.Socket CreateSocketByIPEndPoint(IPEndPoint ipEndPoint)
		{
			if (ipEndPoint != null)
				return new Socket(ipEndPoint.AddressFamily,
				                  SocketType.Stream,
				                  ProtocolType.Tcp
				                 );
			// With no endpoint, the socket is created with AddressFamily.Unspecified.
			return new Socket(AddressFamily.Unspecified, SocketType.Stream, ProtocolType.Tcp);
		}
		
		static public String CreateIPAddressStringByAddress(String address)
		{
			IPAddress ip = CreateIPAddressByAddress(address);
			return (ip == null) ? null : ip.ToString();
		}

		static public bool CheckIpV6Support()
		{
			try
			{
				return Socket.OSSupportsIPv6;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
	// @endcond
}
