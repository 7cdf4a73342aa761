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
       
       // Throws if the carried object is not an ITrigger, and the coordinator is then never told.
       ITrigger tgr=(TriggerInterface.ITrigger )msg.extract_object();
       tgr.Trigger();
       
       Console.WriteLine ("executed locally via autoexecutor: inside thread autoexec");
       // Completion is reported only after Trigger returns without throwing.
       arcsys.returnAutoExecute(msg);
     }
   }
}
