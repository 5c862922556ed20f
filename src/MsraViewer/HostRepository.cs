/*
 * Keeps an in-memory list of Host entries keyed by Hostname, compared case-insensitively through
 * ToLower, and persists it to an XML file with XmlSerializer. AddHost replaces an entry with the
 * same name at its original position or appends a new one, DeleteHost removes it, and GetHost
 * looks it up. SaveHosts serializes the whole list into an XDocument and writes it with a UTF-8
 * declaration. LoadHosts replaces the list with the file's contents, or with an empty list when
 * the file does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace MsraViewer
{
    class HostRepository
    {
        List<Host> hosts = new List<Host>();
    
        public void AddHost(Host host)
        {
            int index = -1;
            foreach (Host host2 in hosts)
            {
                // Matching uses ToLower, so Server1 and SERVER1 count as the same host. A null
                // Hostname on either side throws NullReferenceException.
                if (host2.Hostname.ToLower() == host.Hostname.ToLower())
                {
                    index = hosts.IndexOf(host2);
                    break;
                }
            }
            // Replacing at the found index keeps the entry's position instead of moving it to the
            // end.
            if (index > -1)
            {
                //update
                hosts.RemoveAt(index);
                hosts.Insert(index, host);
            }
            else
                hosts.Add(host); // Add an entry
        }

        public void DeleteHost(Host host)
        {
            int index = -1;
            foreach (Host host2 in hosts)
            {
                if (host2.Hostname.ToLower() == host.Hostname.ToLower())
                {
                    index = hosts.IndexOf(host2);
                    break;
                }
            }
            if (index > -1)
            {
                hosts.RemoveAt(index); // Remove an entry
            }
        }

        public Host GetHost(string hostname)
        {
            int index = -1;
            foreach (Host host in hosts)
            {
                if (host.Hostname.ToLower() == hostname.ToLower())
                {
                    index = hosts.IndexOf(host);
                    break;
                }
            }
            // Returns null when no entry matches.
            if (index == -1)
                return null;
            else
                return hosts[index];
        }

        /// <summary>
        /// The type parameter named Host hides the Host class inside this method, so
        /// List&lt;Host&gt; here means a list of whatever type the caller supplies, and the
        /// serializer is built for that list type.
        /// </summary>
        private void SerializeParams<Host>(XDocument doc, List<Host> paramList)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<Host>));
                // The writer must be closed so the serialized content is flushed into the document
                // before it is saved.
                XmlWriter writer = doc.CreateWriter();
                serializer.Serialize(writer, paramList);
                writer.Close();
            }
            catch (Exception ex)
            {
                throw new System.Exception(Properties.Resources.Exception_on_SerializeParams + Environment.NewLine + ex.Message.ToString());
            }
        }

        private List<Host> DeserializeParams<Host>(XDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(List<Host>));
            using (XmlReader reader = doc.CreateReader())
            {
                List<Host> list = (List<Host>)serializer.Deserialize(reader);
                reader.Close();
                return list;
            }
        }

        private void SaveList<Host>(List<Host> paramList, string XmlFileName)
        {
            XDocument doc = new XDocument();
            // Serialization runs before the try, so its failures surface with the SerializeParams
            // message rather than this method's.
            SerializeParams(doc, paramList);
            try
            {
                doc.Declaration = new XDeclaration("1.0", "utf-8", null);
                doc.Save(XmlFileName);
            }
            catch(Exception ex)
            {
                throw new System.Exception(Properties.Resources.Exception_SaveList_to_File + XmlFileName + Environment.NewLine + ex.Message.ToString());

            }
        }

        private void CreateEmtyList(string XmlFileName)
        {
            XDocument doc = new XDocument(XmlFileName);
            doc.Save(XmlFileName);
        }

        /// <summary>
        /// A missing file is not an error, and the list simply stays empty. A file that exists but
        /// cannot be parsed or deserialized throws with the resource message as a prefix.
        /// </summary>
        public List<Host> LoadList<Host>(string XmlFileName)
        {
            XDocument doc = new XDocument();
            List<Host> list = new List<Host>();
            if (File.Exists(XmlFileName))
            {
                try
                {
                    doc = XDocument.Load(XmlFileName);
                    list = DeserializeParams<Host>(doc);
                }
                catch (Exception ex)
                {
                    throw new System.Exception(Properties.Resources.Exception_LoadList_for_hosts + Environment.NewLine + ex.Message.ToString());
                }
            }
            return list;
        }

        public void SaveHosts(string XmlFileName)
        {
            SaveList(hosts, XmlFileName);
        }

        public void LoadHosts(string XmlFileName)
        {
            // Replaces the current list wholesale, discarding any entries added since the last
            // save.
            hosts = LoadList<Host>(XmlFileName);
        }
    }
}
