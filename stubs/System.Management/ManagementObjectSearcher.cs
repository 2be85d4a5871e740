// Stand-in for WMI (a service of Windows; Mono leaves System.Management unimplemented). It answers
// the one query the client makes, Win32_NetworkAdapterConfiguration, from this machine's network
// interfaces: one ManagementObject per interface, with IPEnabled and MacAddress.
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Any query that does not name Win32_NetworkAdapterConfiguration throws here, whereas
            // WMI runs any WQL query.
            if (query.IndexOf("Win32_NetworkAdapterConfiguration", StringComparison.OrdinalIgnoreCase) < 0)
                throw new NotSupportedException(query);
            List<ManagementObject> list = new List<ManagementObject>();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                ManagementObject mo = new ManagementObject();
                // Here IPEnabled means the interface is up with at least one unicast address; WMI
                // reports whether TCP/IP is bound and enabled on the adapter.
                mo.Properties["IPEnabled"] = ni.OperationalStatus == OperationalStatus.Up && ni.GetIPProperties().UnicastAddresses.Count > 0;
                byte[] mac = ni.GetPhysicalAddress().GetAddressBytes();
                mo.Properties["MacAddress"] = BitConverter.ToString(mac).Replace('-', ':');
                list.Add(mo);
            }
            return new ManagementObjectCollection(list);
        }
    }

    public class ManagementObjectCollection
    {
        private List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items.GetEnumerator());
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementObject>.Enumerator items;

            internal ManagementObjectEnumerator(List<ManagementObject>.Enumerator items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get { return items.Current; }
            }

            object IEnumerator.Current
            {
                get { return items.Current; }
            }

            public bool MoveNext()
            {
                return items.MoveNext();
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject
    {
        internal Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            // An absent property throws KeyNotFoundException here; WMI throws ManagementException.
            get { return Properties[propertyName]; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }
}
