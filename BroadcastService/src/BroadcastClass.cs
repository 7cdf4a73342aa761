/*
 * Sends a message to the hosts listed in a hosts file, one at a time in file order, until the
 * subclass's finished test accepts a reply; subclasses supply the message, the stop test and the
 * port.
 */
using System;
using System.IO;

namespace BroadcastService
{
abstract public class BroadcastClass
{
        private String[] IpAddrArray=new String[100];
	private int size=0;
	private int port=-1;
	private String HOME_DIR;
        private IPeer peer;
	public BroadcastClass(){
		
	}

	public BroadcastClass(String home_dir){
		HOME_DIR=home_dir;
		size=0;
		// "hosts" is appended directly to home_dir, so home_dir must end with a separator; each
		// line of the file becomes one host entry.
		StreamReader fs=File.OpenText(HOME_DIR+"hosts");
		String line;
		while ((line=fs.ReadLine())!=null){
			if(size==IpAddrArray.Length)
				Array.Resize(ref IpAddrArray, size*2);
			IpAddrArray[size]=line;
			size++;
		}
		fs.Close();
	}
	public int Size{
		get{
		return size;
		}
		set{
		size=value;
		}
	}
        
	public object Broadcast(Object param){
		BroadcastMessage message=createMessage(param);
		port=returnPort();
		Object reply=null;
		bool done=false;
			
		string url;
		// A host that throws is logged and skipped; the result is the last reply received, or null
		// if no host answered or the list is empty.
		for (int i=0;i<size && done==false ;i++){
			try{
				url = "tcp://"+IpAddrArray[i]+":"+port+"/Broadcaster";
	                        peer = (IPeer)Activator.GetObject(typeof(IPeer),url);
			
                                Console.WriteLine("about to call sendMessage on Broadcaster");
                         	 reply = peer.sendMessage(message);
                                 done=finished(reply);
			}catch(Exception e){
                        	Console.WriteLine("unable to send to:{0}{1}", IpAddrArray[i],e);
                	}
		}
		return reply;
        }
	abstract public BroadcastMessage createMessage(Object param);
	abstract public bool finished(Object reply);
	abstract public int returnPort();

}
}
