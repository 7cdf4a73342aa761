using System;
using AutoExecutorInterface_ARCSystem;
using TriggerInterface;

namespace AutoExecutorNamespace
{
 public class ThreadClass
   {
     private int port;
     private AutoExecutorInterface_ARCSystem.IAutoExecute arcsys=null;
     private MessageDefinition.Message msg;

     public int Port
     {
       set
	 {
	   port = value;
	 }
     }

     public void setParam (MessageDefinition.Message message)
     {
       msg=message;
     }

     /// <summary>
     /// Runs on its own thread; Port and setParam must be set before start.
     /// </summary>
     public void ThreadRoutine ()
     {

       string uri="tcp://"+"localhost"+":"+port+"/ARCSystemClass";
       // Remote Reference for the AutoExecutor to ARCSystem
       arcsys = (AutoExecutorInterface_ARCSystem.IAutoExecute)Activator.GetObject(
										  typeof(AutoExecutorInterface_ARCSystem.IAutoExecute),uri);
       
       // If the carried object is not an ITrigger or its Trigger throws, the object goes back as it is.
       try
	 {
	   ITrigger tgr=(TriggerInterface.ITrigger )msg.extract_object();
	   tgr.Trigger();
       
	   Console.WriteLine ("executed locally via autoexecutor: inside thread autoexec");
	 }
       catch (Exception e)
	 {
	   Console.WriteLine ("error: autoexecution failed: {0}", e);
	 }
       arcsys.returnAutoExecute(msg);
     }
   }
}
