/*
 * Handles broadcasts on each receiving host. A serializable BroadcastMessage carries a type code,
 * payload, port and home directory. The remotely called Broadcaster passes it to gotoProperplace,
 * which builds the matching handler and returns that handler's reply to the sender.
 */
using System;

namespace BroadcastService
{
[Serializable]
public class BroadcastMessage
{
        private int type;
	private Object param;
	private int port;
	private String HOME_DIR;
	public int Type{
		get{
		return type;
		}
		set{
		type=value;
		}
	}
	public Object Param{
		get{
		return param;
		}
		set{
		param=value;
		}
	}
	public int Port{
		get{
		return port;
		}
		set{
		port=value;
		}
	}
	public String Home_Dir{
		get{
		return HOME_DIR;
		}
		set{
		HOME_DIR=value;
		}
	}

	public Object gotoProperplace(){
		Object reply=null;
		// Codes 1, 2 and 3 select JoinRequestBroadcast, JoinBroadcast and LeaveBroadcast, each
		// built from the message's Port and Home_Dir; any other code yields null.
		switch (type) {
			case 1:	JoinRequestBroadcast joinRequestBroadcast=new JoinRequestBroadcast(port,HOME_DIR);
				Console.WriteLine("inside broadcast message");
				reply = joinRequestBroadcast.HandleBroadcast(param);
				break;
			case 2:	JoinBroadcast joinBroadcast=new JoinBroadcast(port,HOME_DIR);
				reply=joinBroadcast.HandleBroadcast(param);
                                break;
			case 3: LeaveBroadcast leaveBroadcast=new LeaveBroadcast(port,HOME_DIR);
				reply=leaveBroadcast.HandleBroadcast(param);
				break;
			default:	
				reply=null;
				break;
		}
		return reply;
	}

}

public interface IPeer
{
	Object sendMessage(BroadcastMessage mesg);

}

public class Broadcaster:MarshalByRefObject, IPeer
{
	private int port;
	//CONSTRUCTOR
	public Broadcaster(){

	}
	public Broadcaster(int p)
	{
		port=p;

	}

	//handling the broadcast message
	public Object sendMessage(BroadcastMessage mesg){
		
		Console.WriteLine("i am inside sendMessage: Broadcaster");
                return mesg.gotoProperplace();
	}

        /// <summary>
        /// A null lease keeps the remoted object alive for the life of the application domain
        /// instead of letting it expire.
        /// </summary>
        public override Object InitializeLifetimeService() {
            
            return null;
        }

}

}
