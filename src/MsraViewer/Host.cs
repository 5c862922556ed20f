/*
 * Serializable pair of host name and IP text that HostRepository stores.
 */
using System;

namespace MsraViewer
{
    [Serializable()]
    public class Host
    {
        public string Hostname { get; set; }
        public string HostIP { get; set; }
    }
}
