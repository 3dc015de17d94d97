// Stand-in for Photon's client library: the Hashtable and the response and event records.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }

        public Hashtable(IDictionary<object, object> d) : base(d) { }

        public new object this[object key]
        {
            get { object v; TryGetValue(key, out v); return v; }
            set { base[key] = value; }
        }
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get { object v; Parameters.TryGetValue(key, out v); return v; }
            set { Parameters[key] = value; }
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get { object v; Parameters.TryGetValue(key, out v); return v; }
            set { Parameters[key] = value; }
        }
    }
}
