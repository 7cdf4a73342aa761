/*
 * Runs one node's part of a cluster-wide lock service over .NET remoting: each node grants a
 * limited number of numbered locks, and each lock carries that node's smoothed processor load.
 * HPFServerClass gets its node id and the current node set from a service at the same port on
 * localhost. It then calls acquireLock on each live peer's HPFServerClass at that port and packs
 * the granted HPFValue objects into an HPFVector. LockGranter holds the lock state that
 * acquireLock and Release share. LocalSystemData's background loop, started by start_thread,
 * supplies the load figure written into each granted value.
 */
using System;
using System.Collections;
using System.Timers;
using System.Net;
using LeaveInterface_HPFServer;
using NodeSetNameSpace;
using UserInterface_HPFServer;
using ARCSystemInterface_HPFServer;
using PeerInterface_HPFServer;
using UserInterface_HPFValue;
using ARCSystemInterface_HPFValue;
using UserInterface_HPFVector;
using ARCSystemInterface_HPFVector;
using FTSServiceInterface_HPFServer;
using HPFServerInterface_FTSService;

namespace HPFServer
{
  public class HPFServerClass : MarshalByRefObject,UserInterface_HPFServer.IUser,ARCSystemInterface_HPFServer.IARCSystem,IPeer, ILeave, IFTSService
  {
    /// <summary>
    /// Replaced by a fresh node set from the service on each vector or multi-node value request, so
    /// it only holds the last fetch.
    /// </summary>
    private setOfNodes nodeset = null;
    /// <summary>
    /// Shared by acquireLock and Release, and also used as the monitor object that serializes them.
    /// </summary>
    private LockGranter lockGranter=null;
    private HPFVector hpfvector=new HPFVector();
    private IHPFServer ftsserver;
    /// <summary>
    /// One port serves both the local service and every peer's HPFServerClass, so all nodes must
    /// listen on the same port.
    /// </summary>
    private int port;    
    private thisnodeinfo localnodeinfo=new thisnodeinfo();
    private String myIp;
    /// <summary>
    /// Cleared by doNotgiveLocks; while it is false, acquireLock grants nothing.
    /// </summary>
    private bool givelocks=true;
    
    public HPFServerClass() {}

    public HPFServerClass(int p,int noOfLocks)
    {
      port=p;
      lockGranter = new LockGranter(noOfLocks);
      String remoteaddrftsservice="tcp://localhost:"+port+"/FTSServiceClass";
      // Activator.GetObject only builds a proxy; the next line is the first real call, so an
      // unreachable service fails there.
      ftsserver =(IHPFServer)Activator.GetObject(typeof(IHPFServer),remoteaddrftsservice);
      //getting the nodeid of the current node from the FTSServiceclass
      localnodeinfo.Id=ftsserver.returnLocalnodeId();
      String hostname=Dns.GetHostName();
      IPHostEntry hostentry = Dns.GetHostByName(hostname);
      // Each pass overwrites myIp, so the node keeps the last address the host resolves to.
      foreach(IPAddress IP in hostentry.AddressList) {
	myIp = IP.ToString();	
      }
      localnodeinfo.IpAddr=myIp;
      
    }

    public void start_thread()
      {
	// The loop never returns, so the thread runs for the life of the process; until its first
	// pass, granted values report a load of 0.
	System.Threading.Thread thread = new System.Threading.Thread(LocalSystemData.calculate_processorload);
	thread.Start();
      }

    public UserInterface_HPFVector.IUser getHPFVector(int size)
    {  
      // Holds at most size values; once it is full no more nodes are asked for a lock.
      HPFVector hpfvector=new HPFVector(size);//returning vector

      //get the new nodeset from the FTSServiceClass 
      nodeset=ftsserver.getNodeSet();     
      // The count bounds the position passed to GetElement, so elements are read by position from
      // 0 to count-1.
      int nsize=nodeset.return_hashtable().Count;

      Console.WriteLine("about to acquire locks");
      Console.WriteLine("nodeset size = {0}",nodeset.Size);     
      for(int i=0;i<nsize && hpfvector.SizeOfHPFVector()<size;i++)
      {
	elementNode  node=nodeset.GetElement(i);
	Console.WriteLine("1: {0}   2: {1}  3:{2}",node.Id,node.IpAddr,node.LiveStatus);
	// Only peers other than this node with LiveStatus 1 are asked; a null reply means that peer
	// had no free lock or has stopped giving locks, and the loop moves on.
	if (node.Id!=localnodeinfo.Id) //also donot send request to itself
	  if (node.LiveStatus==1)
	    {
	      String remoteaddrlock="tcp://"+node.IpAddr+":"+port+"/HPFServerClass";
	      IPeer lockrequest =(IPeer)Activator.GetObject(typeof(IPeer),remoteaddrlock);
	      // Each granted value holds a slot on that peer until Release is called with it.
	      HPFServerInterface_HPFValue hpfval=lockrequest.acquireLock();
	      if(hpfval!=null)
		{
		  hpfvector.addHPFValue((HPFValue)hpfval);
		  Console.WriteLine("lock acquired from {0}   {1}",hpfval.getLockValue(),hpfval.getIpAddr());
		}
	      else
		{
		  Console.WriteLine("null lock acquired from {0} ",node.IpAddr);
		}
	    }
	  else
	    Console.WriteLine(" not send a request for lock to {0}{1}",node.Id,node.IpAddr);
	else
	  Console.WriteLine("not sending request to myself");
      }

      Console.WriteLine("returning vector of size = {0}",hpfvector.SizeOfHPFVector());
      return hpfvector;
    }


    public UserInterface_HPFValue.IUser getHPFValue(String machaddr)
    {
      Console.WriteLine("entered into getHPFValue : HPFServerClass");
      String remoteaddrlock="";
      HPFServerInterface_HPFValue hpfval=null;
      
      // Liveness is decided by the service here, not by a node set's LiveStatus.
      if(ftsserver.isNodeLive(machaddr))
	{
	  remoteaddrlock="tcp://"+machaddr+":"+port+"/HPFServerClass";
	  Console.WriteLine("sending hpfvalue request to {0}",remoteaddrlock);    
	  IPeer lockrequest =(IPeer)Activator.GetObject(typeof(IPeer),remoteaddrlock);
	  Console.WriteLine("sending req to acq lock on {0}",remoteaddrlock);    
	  hpfval=lockrequest.acquireLock();
	  if (hpfval!=null)
	    {
	      Console.WriteLine("lock acquired from {0}   {1}",hpfval.getLockValue(),hpfval.getIpAddr());
	      return (HPFValue)hpfval;
	    }
	  else
	    Console.WriteLine("machine {0} sent null lock",machaddr);
	}
      else
	{
	  Console.WriteLine(" not send a request for lock to {0}",machaddr);
	}

      return null;
    }

    //remotely callable function for GetHPFvalue
    public Object GetHPFValue(String machaddr)
    {
      // Same steps as getHPFValue, but it returns Object, which atMostOneHPFValue tests for null.
      String remoteaddrlock="";
      HPFServerInterface_HPFValue hpfval=null;
      
      if(ftsserver.isNodeLive(machaddr))
	{
	  remoteaddrlock="tcp://"+machaddr+":"+port+"/HPFServerClass";
	  IPeer lockrequest =(IPeer)Activator.GetObject(typeof(IPeer),remoteaddrlock);
	  hpfval=lockrequest.acquireLock();
	  if (hpfval!=null)
	    {
	      Console.WriteLine("lock acquired from {0}   {1}",hpfval.getLockValue(),hpfval.getIpAddr());
	      return (HPFValue)hpfval;
	    }
	  else
	    Console.WriteLine("machine {0} sent null lock",machaddr);
	}
      else
	{
	  Console.WriteLine(" not send a request for lock to {0}",machaddr);
	}
      
      return null;
    }
    
    public UserInterface_HPFValue.IUser atMostOneHPFValue(String[] machaddrarr)
    {
      // Addresses are tried in array order and the first granted value is returned, so at most one
      // lock is taken; an empty array or no grant gives null.
      foreach(String machaddr in machaddrarr)
      {
	Object hpfval=GetHPFValue(machaddr);
	if(hpfval!=null)
	  return (HPFValue)hpfval;
      }
      return null;
    }

    public ARCSystemInterface_HPFVector.IARCSystem GetHPFVector(int size)
    {
      // The parameterless constructor leaves size at -1 and no array, so SizeOfHPFVector returns 0
      // and addHPFValue stores nothing.
      return new HPFVector();
    }

    public Object GetHPFValue()
    {
      HPFValue tempvalue=new HPFValue();

      String remoteaddrftsservice="tcp://localhost:"+port+"/FTSServiceClass";
      // Rebuilds the proxy on each call, replacing the one set in the constructor.
      ftsserver =(IHPFServer)Activator.GetObject(typeof(IHPFServer),remoteaddrftsservice);

      nodeset=ftsserver.getNodeSet();
      int nsize=nodeset.return_hashtable().Count;
      // Unlike getHPFVector, this stops at the first live peer that grants a lock.
      for(int i=0;i<nsize;i++)
      {
	elementNode  node=nodeset.GetElement(i);
	Console.WriteLine("1: {0}   2: {1}  3:{2}",node.Id,node.IpAddr,node.LiveStatus);
	if (!(node.Id==localnodeinfo.Id))
	  if (node.LiveStatus==1)
	    {
	      String remoteaddrlock="tcp://"+node.IpAddr+":"+port+"/HPFServerClass";
	      IPeer lockrequest =(IPeer)Activator.GetObject(typeof(IPeer),remoteaddrlock);
	      HPFServerInterface_HPFValue hpfval=lockrequest.acquireLock();
	      if(hpfval!=null)
		{
		  Console.WriteLine("lock acquired from {0}   {1}",hpfval.getLockValue(),hpfval.getIpAddr());
		  return (HPFValue)hpfval;
		}
	      else
		{
		  Console.WriteLine("machine {0} sent null lock",node.IpAddr);
		  
		}
	    }
	  else
	    Console.WriteLine(" not send a request for lock to {0}{1}",node.Id,node.IpAddr);
      }
      return null;
    }


    //functions called as a result of peer's request

    //lockrequest from peer
    public HPFServerInterface_HPFValue acquireLock()
    {
      // Stays null when locks are switched off or all slots are taken, which callers read as a
      // refusal.
      HPFValue hpfval=null;
      // The availability check and the grant run as one step under the granter's lock, as does a
      // release, so that overlapping calls keep the lock count right.
      lock(lockGranter)
      if(givelocks && lockGranter.isLockAvailable())
      {
	hpfval=new HPFValue();
	hpfval.setIpAddr(myIp);
	// GrantLock returns the lowest free slot index; Release later passes it back to free the same
	// slot.
	hpfval.setLockValue(lockGranter.GrantLock());
	hpfval.SetHasLock(true);
	// The load is read as it stands, so it is the average from the latest 30-second pass.
	hpfval.setHPF(LocalSystemData.Processor_Avgload);
	Console.WriteLine("returning my hpfvalue {0}",LocalSystemData.Processor_Avgload);	 
     }
      else
      { 
	Console.WriteLine("returning null as hpfvalue: coz no free locks");
      }
      return hpfval;
    }

    public int Release(Object hpfvalue)
    {
      // The owning node is found from the address stored in the value when it was granted.
      HPFValue value=(HPFValue)hpfvalue;
      // A value granted by another node is released there.
      if(value.getIpAddr()!=myIp)
	return ((HPFServerClass)Activator.GetObject(typeof(HPFServerClass),"tcp://"+value.getIpAddr()+":"+port+"/HPFServerClass")).Release(hpfvalue);
      lock(lockGranter)
	lockGranter.ReleaseLock(value.getLockValue());
      return 1;//1 means I did release else no
    }

    //remotely accessible functions for test server


    public void doNotgiveLocks()
    {
      Console.WriteLine("inside doNotgiveLocks method: HPFServer");
      // Affects later acquireLock calls only; locks already granted stay held until released.
      givelocks=false;
    }

    public override Object InitializeLifetimeService()
    {
      //prevents the object lease from expiring     
      return null;  //for infinite object availability
    }
 
  }
  
  /// <summary>
  /// Serializable and not a MarshalByRefObject, so it crosses remoting calls as a copy; changing a
  /// received value does not change the granting node's state.
  /// </summary>
  [Serializable]
  public class HPFValue: UserInterface_HPFValue.IUser,ARCSystemInterface_HPFValue.IARCSystem,HPFServerInterface_HPFValue
  {
    /// <summary>
    /// Slot index in the granting node's LockGranter.
    /// </summary>
    private int lockvalue;      
    private double hpfvalue;
    /// <summary>
    /// acquireLock overwrites this with the granting node's address, which Release relies on to
    /// route the release.
    /// </summary>
    private String ipaddr="10.105.24.10";
    private bool haslock= false;
      

    public HPFValue() {     
    }

    public String getIpAddr()
    {
      return ipaddr;
    }

    public void setIpAddr(String addr)
    {
      ipaddr=addr;
    }

    public int getLockValue()
    {
      return lockvalue;
    }

    public void setLockValue(int lockval)
    {
      lockvalue=lockval;
    }

    public bool HasLock()
    {
      return haslock;
    }

    public void SetHasLock(bool val)
    {
      haslock=val;
    }
    
    public double HPF()
    {
      return hpfvalue;
    }

    public void setHPF(double val)
    {
      hpfvalue=val;
    }
  }
  

  /// <summary>
  /// Fixed-capacity list filled front to back; index is the last filled slot, -1 when empty.
  /// </summary>
  [Serializable]
  public class HPFVector: HPFServerClassInterface_HPFVector, UserInterface_HPFVector.IUser, ARCSystemInterface_HPFVector.IARCSystem
  {
    private HPFValue[] hpfvalues;
    private int size=-1;
    private int index=-1;
    private long[] timestamp=new Int64[100];
    
    public HPFVector() {}

    public HPFVector(int s)
    {
      //initially hpfvalues are set to null
      hpfvalues=new HPFValue[s];
      size=s;
    }

    public void addHPFValue(HPFValue hv)
    {
      // Example: with size 3 and index 2 the vector is full, and further values are dropped with a
      // message.
      if(index+1<size)
	hpfvalues[++index]=hv;
      else
	Console.WriteLine("exceeding array limit in the hpfvector");
    }


    public int SizeOfHPFVector()
    {
      // Counts filled slots, not capacity: a vector of size 5 holding two values returns 2.
      return index+1 ;
    }



    public UserInterface_HPFValue.IUser getHPFValue(int i)
    {
      // Only 0 to SizeOfHPFVector()-1 hold values; slots above that return null.
      return hpfvalues[i];
    }

    public ARCSystemInterface_HPFValue.IARCSystem GetHPFValue(int i)
    {
      return hpfvalues[i];
    }
  } //end of class HPFVECTOR
 

  public class LocalSystemData
    {
      /// <summary>
      /// Written by calculate_processorload and read by acquireLock when peers ask for a lock.
      /// </summary>
      private static double processor_avgload=0;
      private static double[] processor_usage=new double[3];
      			    
      public static double Processor_Avgload
      {
	get{return processor_avgload;}
	set{processor_avgload=value;}
      }

     public static void calculate_processorload()
      {
	//reading processor resource	 
	Console.WriteLine("calculate_processorload entering: HPFServerClass.LocalSystemData");
	System.Diagnostics.PerformanceCounter perfCounter = null;
	perfCounter = new System.Diagnostics.PerformanceCounter("Processor", "% Processor Time", "_Total", true);

	float new_value=0.0f;
	float gamma=0.666f;


	// Starting average used before any sample is taken.
	float previous_avg_cpu_load=10.0f;
	float new_avg_cpu_load=10.0f;

	while (true)
	{
	  previous_avg_cpu_load=new_avg_cpu_load;
	  new_value=perfCounter.NextValue();
	  // Example: a previous average of 10 and a sample of 40 give 0.666*40 + 0.334*10 = 29.98;
	  // each older sample's weight shrinks to about a third on every pass.
	  new_avg_cpu_load=gamma*new_value+(1-gamma)*previous_avg_cpu_load;
	  processor_avgload=new_avg_cpu_load;

	  // One sample every 30 seconds, so the average lags behind sudden load changes.
	  System.Threading.Thread.Sleep(30000);
	}
      }
      
      private static void printHpfvalue()
      {
	 Console.WriteLine(Processor_Avgload);
	
	}
    }  //end of system data class

  

  /// <summary>
  /// Tracks maxNoOfLocks numbered slots, 1 when granted and 0 when free; noOfLocksAllocated counts
  /// grants minus releases.
  /// </summary>
  public class LockGranter
    {
      private int maxNoOfLocks;       
      Hashtable LockTable=new Hashtable();
      private int noOfLocksAllocated=0;

      public LockGranter(int noOfLocks)
      {
	//initializing all the locktable entries to 0  
	maxNoOfLocks=noOfLocks;
	for(int i=0;i<maxNoOfLocks;i++)
	  LockTable.Add(i,0); //0 means not allocated
      }

      public bool isLockAvailable()
      {
	if(noOfLocksAllocated<maxNoOfLocks)
	  return true;
	return false;
      }
      
      //hashtable is implemented  
      public int GrantLock()
      {
	// Example: with 3 slots where 0 and 2 are granted, the scan returns 1; with all slots taken it
	// falls through and returns -1.
	if (noOfLocksAllocated<maxNoOfLocks)
	{	
	  for(int i=0;i<maxNoOfLocks;i++)
	  {
	    if((int)LockTable[i]==0)
	    {
	      LockTable[i]=1;
	      noOfLocksAllocated++;
	      return i;
	   }
	  }//end of for
	}
	Console.WriteLine("error:no lock is available");
	return -1;
      }

      public void ReleaseLock(int lockvalue)
      {
	// The caller must pass an index returned by GrantLock and release it once, or the count and
	// table drift apart.
	noOfLocksAllocated--;
	LockTable[lockvalue]=0;
      }


    }

  /// <summary>
  /// Describes this node; HPFServerClass reads only Id and IpAddr, and it sets Id from the service.
  /// </summary>
  public class thisnodeinfo
    {
      private int id;
      private String ipaddr;
      private int livestatus;
      private int monitoringnodeid=-1;
      private String monitoringnodeip="";
      public thisnodeinfo() 
	{
	  String hostname=Dns.GetHostName();

	  IPHostEntry hostentry = Dns.GetHostByName(hostname);

	  // As in the server constructor, the last resolved address is kept.
	  foreach(IPAddress IP in hostentry.AddressList)
	    ipaddr = IP.ToString();
	}
      public int Id
      {
	get{return id;}
	set{id=value;}
      }
      public String IpAddr
      {
	get{return ipaddr;}
	set{ipaddr=value;}
      }

       public int MonitoringnodeId
      {
	get{return monitoringnodeid;}
	set{monitoringnodeid=value;}
      }

      public String MonitoringNodeIp
      {
	get{return monitoringnodeip;}
	set{monitoringnodeip=value;}
      }

      public int LiveStatus
      {
	get{return livestatus;}
	set{livestatus=value;}
      }
	}


 

}
