using System.Net;

namespace FTSService
{
	public class thisnodeinfo
	{
		int id;			// to store my id 
		string ipaddr;		// store my ip
		/// <summary>
		/// Starts as -1 and empty until set through the properties.
		/// </summary>
		int monitoringnodeid = -1; 
		string monitoringnodeip = "";
		// this is the node that I monitor

		int livestatus;		// my live or dead status 1, if live, -1, if dead
		
		public thisnodeinfo ()
		{
			string hostName = Dns.GetHostName();
		    	IPHostEntry local = Dns.GetHostByName(hostName);
			
			IPAddress []hostadd = local.AddressList;
			IPAddress thishostadd;
			// Each pass overwrites ipaddr, so the last address in the list is kept; with no
			// addresses it stays null.
			for (int i = 0; i < hostadd.Length; i++)
			{
				thishostadd = hostadd[i];
				ipaddr = thishostadd.ToString();
			}
		}

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}
		public string IpAddr
		{
			get
			{
				return ipaddr;
			}
			set
			{
				ipaddr = value;
			}
		}
		public int MonitoringnodeId
		{
			get
			{
				return monitoringnodeid;
			}
			set
			{
				monitoringnodeid = value;
			}
		}
		public string MonitoringNodeIp
		{
			get
			{
				return monitoringnodeip;
			}
			set
			{
				monitoringnodeip = value;
			}
		}
		public int LiveStatus
		{
			get
			{
				return livestatus;
			}
			set
			{
				livestatus = value;
			}
		}

	}
}
