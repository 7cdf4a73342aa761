/*
 * Runs each message on a new thread, with Execute passing the message and port to a ThreadClass
 * that then runs on its own.
 */
using ARCSystemInterface_AutoExecutor;

namespace AutoExecutorNamespace
{
 public class AutoExecutor : ARCSystemInterface_AutoExecutor.IARCSystem
   {
     private int port;

     public AutoExecutor(int p)
     {
       port = p;
     }

     public AutoExecutor()
     {
     }

     public int Execute(MessageDefinition.Message msg)
     {
      ThreadClass tc=new ThreadClass ();
      tc.Port = port;
      tc.setParam(msg);
	
      System.Threading.Thread doit = new System.Threading.Thread (new System.Threading.ThreadStart(tc.ThreadRoutine));
      doit.Start();
      // Returns 1 as soon as the thread starts, without waiting for the trigger to finish.
      return 1;
     }
   }
}
