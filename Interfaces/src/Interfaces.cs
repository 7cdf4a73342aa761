/*
 * Declares only interfaces, with no state or code, through which the system's services, proxies
 * and user objects call one another. Several names recur (IARCObject, IARCSystem, IUser, IPeer,
 * IFTSService) in different namespaces with different members, so a caller picks the one it needs
 * by its namespace. Types link across namespaces: both push methods take a
 * UserInterface_HPFValue.IUser load value, HPF vectors hand out HPF values, and the messages, ids
 * and node sets come from the definition namespaces imported above.
 */
using System.Collections;
using ARCSysAndFTSService;
using FailureMessageDefiniton;
using JoinMessageDefinition;
using LeaveMessageDefinition;
using MessageDefinition;
using NodeSetNameSpace;
using ObjIdDefinition;

// Each namespace XInterface_Y holds the interface through which X calls Y.

namespace TriggerInterface
{
	/// <summary>
	/// Example.Real implements it: Trigger does the work on the node an object was pushed to. In
	/// the retraction test, the object comes back with Trigger's sum complete and the flag that
	/// OnRetract sets.
	/// </summary>
	public interface ITrigger
	{
		void Trigger();
		void OnRetract();
	}
}

namespace RetractionInterface
{
	public interface IRetract
	{
		bool isRetractionSet();
		void setRetraction();
		void resetRetraction();
	}
}

namespace NextHopInterface
{
	public interface INextHop
	{
		bool isNextHopSet();
		void resetNextHop();
	}
}

namespace PushRequestInterface
{
	public interface IPushRequest
	{
		int push(UserInterface_HPFValue.IUser hpfval);
	}
}

namespace RealUtilInterface
{
	/// <summary>
	/// When RemoteAccess is set, Example.Real calls RegisterForRemoteAccess at the start of Trigger
	/// and UnRegisterForRemoteAccess at its end, so a connection to the running object can only be
	/// made in between.
	/// </summary>
	public interface IRealUtil
	{
		void RegisterForRemoteAccess();
		void UnRegisterForRemoteAccess();
		object Proxy { get; }
	}
}

namespace RealObjInterface_Proxy
{
	/// <summary>
	/// Example.FrontEndReal implements it by casting obj to Real, so passing any other object makes
	/// that cast throw InvalidCastException.
	/// </summary>
	public interface IReal
	{
		void setRealObj(object obj);
	}
}

namespace PushCommandInterface
{
	public interface IPushCommand
	{
		int push(UserInterface_HPFValue.IUser hpfv);
	}
}

namespace SyncInterface
{
	public interface ISync
	{
		void sync();
	}
}

namespace ARCSystemInterface_ARCObject
{
	public interface IARCSystem
	{
		void notify(int pushno);
	}
}

namespace FTSServiceInterface_ARCObject
{
	public interface IFTSService
	{
		ObjID getObjId();
	}
}

namespace ARCObjectInterface_ARCSystem
{
	public interface IARCObject
	{
		ObjID getObjID();
		void Register(ObjID id, ARCSystemInterface_ARCObject.IARCSystem obj);
		int push(Message msg);
		void Retract(Message mesg);
		void Hop(Message msg);
		string WhichMachine(ObjID id, int pushno);
	}
}

namespace ARCObjectInterface_FTSService
{
	public interface IARCObject
	{
		int registerForAutoExecution(ObjID objid);
	}
}

namespace ARCObjectInterface_ObjectServer
{
	public interface IARCObject
	{
		TriggerInterface.ITrigger load_object(ObjID objid, int pushnumber);
	}
}

namespace ARCObjectInterface_NamingService
{
	public interface IARCObject
	{
		void Register(string classname, object obj);
		void UnRegister(string classname);
	}
}

namespace UserProgramInterface_NamingService
{
	public interface IUserProgram
	{
		void Register(string classname, object obj);
		void RegisterRequest(string classname, object obj);
	}
}

namespace NameServerInterface_UserProgram
{
	public interface INameServer
	{
		void ObjectArrivalIntimation(string classname);
	}
}

namespace ARCSystemInterface_AutoExecutor
{
	public interface IARCSystem
	{
		int Execute(Message msg);
	}
}

namespace AutoExecutorInterface_ARCSystem
{
	public interface IAutoExecute
	{
		int returnAutoExecute(Message msg);
	}
}

namespace ARCSystemInterface_ObjectServer
{
	public interface IARCSystem
	{
		int store_object(Message msg);
	}
}

namespace ARCSystemInterface_HPFServer
{
	public interface IARCSystem
	{
		object GetHPFValue();
	}
}

namespace ARCSystemInterface_HPFValue
{
	public interface IARCSystem
	{
		string getIpAddr();
		int getLockValue();
	}
}

namespace ARCSystemInterface_HPFVector
{
	public interface IARCSystem
	{
		ARCSystemInterface_HPFValue.IARCSystem GetHPFValue(int i);
	}
}

namespace ARCSystemInterface_FTSService
{
	public interface IARCSystem
	{
		ArrayList markNodes(ArrayList objects);
	}
}

namespace FTSServiceInterface_ARCSystem
{
	public interface IFTSService
	{
		ArrayList getObjectsOnFailedNode(string ip);
		void SendResendMessage(ResendMessage resendmsg);
		void AutoExecuteLocally(ObjID objid);
		void ReturnARCObjectToApp(ObjID objid);
		bool completePendingWork();
	}
}

namespace FTSServiceInterface_HPFServer
{
	public interface IFTSService
	{
		object GetHPFValue();
	}
}

namespace HPFServerInterface_FTSService
{
	public interface IHPFServer
	{
		int returnLocalnodeId();
		setOfNodes getNodeSet();
		bool isNodeLive(string ip);
	}
}

namespace PeerInterface_HPFServer
{
	public interface IPeer
	{
		HPFServerInterface_HPFValue acquireLock();
	}

	/// <summary>
	/// Despite its namespace-style name this is an interface, with the same two members as
	/// ARCSystemInterface_HPFValue.IARCSystem; the two are separate types, so implementing one does
	/// not make an object the other.
	/// </summary>
	public interface HPFServerInterface_HPFValue
	{
		string getIpAddr();
		int getLockValue();
	}

	/// <summary>
	/// It declares no members, so a class can implement it without adding any.
	/// </summary>
	public interface HPFServerClassInterface_HPFVector
	{
	}
}

namespace UserInterface_HPFServer
{
	/// <summary>
	/// The tests exercise this on HPFServerClass: getHPFVector(n) holds at most n values, each
	/// locked and from a node other than the caller's; atMostOneHPFValue answers null when no
	/// listed node grants a lock; getHPFValue answers null once the node stops granting locks.
	/// </summary>
	public interface IUser
	{
		UserInterface_HPFVector.IUser getHPFVector(int size);
		UserInterface_HPFValue.IUser getHPFValue(string machaddr);
		UserInterface_HPFValue.IUser atMostOneHPFValue(string[] machaddrarr);
	}
}

namespace UserInterface_HPFValue
{
	public interface IUser
	{
		double HPF();
	}
}

namespace UserInterface_HPFVector
{
	public interface IUser
	{
		UserInterface_HPFValue.IUser getHPFValue(int i);
		int SizeOfHPFVector();
	}
}

namespace LeaveInterface_HPFServer
{
	/// <summary>
	/// After this call the node's getHPFValue answers null, as the lock test checks.
	/// </summary>
	public interface ILeave
	{
		void doNotgiveLocks();
	}
}

namespace LeaveInterface_FTSService
{
	public interface ILeave
	{
		void LeaveBroadcast(LeaveMessage mesg);
		setOfNodes Leaving();
	}
}

namespace JoinInterface_FTSService
{
	public interface IJoin
	{
		void setNodeset(int myId, setOfNodes nodes);
		setOfNodes requestNodeSet_Join();
		void updateNodeSetWhenLeader(setOfNodes nodes);
		void updateNodeSetWhenJoin(setOfNodes nodes);
	}
}

namespace PeerInterface_FTSService
{
	public interface IPeer
	{
		int HandleFailure(FailureMessage mesg);
		int checkforliveness();
	}
}

namespace UserInterface_FTSService
{
	/// <summary>
	/// In the failure tests, registering a container with 2 lets its object rerun on another live
	/// node when the node running it is killed.
	/// </summary>
	public interface IUser
	{
		int Register(object obj, int howmany_resends);
	}
}

namespace PeerInterface_Join
{
	public interface IPeer
	{
		JoinMessage requestJoin(JoinMessage message);
		JoinMessage Join(JoinMessage message);
		bool eachresultjoin();
		bool eachresultjoinrequest(JoinMessage reply);
	}
}

namespace PeerInterface_ARCSystem
{
	public interface IPeer
	{
		int SendMessage(Message msg);
		int returnPortNo(ObjID id);
	}
}

namespace ProxyObjInterface_ARCSystem
{
	public interface IProxyObj
	{
		void storePortNo(ObjID id, int portno);
		void removePortNo(ObjID id);
		int WhichPort(ObjID id, string ip);
	}
}

namespace ThreadExecutorInterface_ARCSystem
{
	public interface IThreadExecutor
	{
		void MessageforNextHop(Message mesg);
	}
}

namespace SerializerInterface_ARCSystem
{
	public interface ISerializer
	{
		int SendMessage(Message msg);
	}
}
