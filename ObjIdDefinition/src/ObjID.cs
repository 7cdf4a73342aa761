/*
 * Wraps an integer identifier in a serializable object whose equality and hash code depend only on
 * that integer, so equal ids compare equal.
 */
using System;

namespace ObjIdDefinition
{
    [Serializable]
    public class ObjID
    {
        private int id;

        public ObjID()
        {

        }
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public override bool Equals(Object o)
        {
            // A null argument or any non-ObjID gives null here, so Equals returns false.
            ObjID other = o as ObjID;
            if (other != null && id == other.Id) 
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return id;
        }
    }
}
