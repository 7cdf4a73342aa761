/*
 * Saves an object's state to a file with BinaryFormatter, reads it back, and in two of the four
 * methods also passes the object to a remote ISerializer reached over .NET Remoting on the local
 * machine. SerializeAndDeactivate writes the file first and only then sends a message with type
 * code 6, while deSerializeAndActivate reads the file first and then sends a message with type
 * code 1. The two write methods catch failures and return -1 or 1, while the read methods let
 * exceptions reach the caller.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using SerializerInterface_ARCSystem;
using MessageDefinition;


namespace SerializationNamespace
{
    /// <summary>
    /// Summary description for Serializer.
    /// </summary>
    public class Serializer
    {
        private static int port = 9123;

        /// <summary>
        /// Serializes and Deactivates an arcagent.
        /// </summary>
        public static int SerializeAndDeactivate(string filename, object arcobject)
        {
            //Serialize to file before activating.
            try
            {	
                // FileMode.Create replaces any existing file of that name, so an older saved state
                // is overwritten.
                using(Stream file = File.Open(filename, FileMode.Create))	// closed also when Serialize throws
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    Console.WriteLine("Writing Object State");
                    serializer.Serialize(file, arcobject);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                // Returning here means no message is sent when the file could not be written.
                return -1;
            }

            //Activating the SerializerRemoteObject
            string URL = "tcp://localhost:" + port + "/ARCSystemClass";
            ISerializer remoteSerializer;
            // GetObject only builds a proxy, so a missing server first shows up as an exception
            // from SendMessage, which is not caught here.
            remoteSerializer = (ISerializer)Activator.GetObject(typeof(ISerializer), URL);
            Message mess = new Message();
            mess.load_object(arcobject);
            // The same object is sent with code 6, whereas deSerializeAndActivate sends code 1.
            mess.load_type(6);
            remoteSerializer.SendMessage(mess);

            return 1;
        }

        /// <summary>
        /// Serializes an arcagent.
        /// </summary>
        public static int Serialize(string filename, object arcobject)
        {
            //Serialize to file.
            try
            {	
                using(Stream file = File.Open(filename, FileMode.Create))	// closed also when Serialize throws
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    Console.WriteLine("Writing Object State");
                    serializer.Serialize(file, arcobject);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
                // The return value is -1 on any write failure and 1 on success.
                return -1;
            }
	
            return 1;
        }

        /// <summary>
        /// Deserializes an arcagent.
        /// </summary>
        public static object deserialize(string filename)
        {
            // With FileMode.Open a missing file makes File.Open throw, and nothing in this method
            // catches it.
            object arcobject = null;
            //Generate an object
            using(Stream file = File.Open(filename, FileMode.Open))	// closed also when Deserialize throws
            {
                BinaryFormatter serializer = new BinaryFormatter();
                Console.WriteLine("Reading Object State");
                arcobject = serializer.Deserialize(file);
            }

            return arcobject;
        }

        /// <summary>
        /// Deserializes and Activates an arcagent.
        /// </summary>
        public static void deSerializeAndActivate(string filename)
        {
            object arcobject = null;
            //Generate an object
            using(Stream file = File.Open(filename, FileMode.Open))	// closed also when Deserialize throws
            {
                BinaryFormatter serializer = new BinaryFormatter();
                Console.WriteLine("Reading Object State");
                arcobject = serializer.Deserialize(file);
            }

            //Activating the SerializerRemoteObject
            string URL = "tcp://localhost:" + port + "/ARCSystemClass";
            ISerializer remoteSerializer;
            remoteSerializer = (ISerializer)Activator.GetObject(typeof(ISerializer), URL);
            Message mess = new Message();
            // The deserialized object is passed on uncast, so its type is whatever was stored in
            // the file.
            mess.load_object(arcobject);
            mess.load_type(1);
            remoteSerializer.SendMessage(mess);
        }
    }
}
