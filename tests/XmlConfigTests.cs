/*
 * Tests a static configuration class that keeps its server list and settings in two private static
 * hashtables, which the constructor empties through reflection so each test starts empty. The
 * tests split comma-separated host and port lists into numbered servers, look a server up by id,
 * read defaults before any file is read, and write the settings file under a temporary
 * LocalApplicationData.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using PersonRegist;
using Xunit;

namespace Tests
{
    /// <summary>
    /// XmlConfig: the face-matching servers and the settings table. Each test starts from empty tables.
    /// </summary>
    public class XmlConfigTests
    {
        public XmlConfigTests()
        {
            // The fields are found by name; if one is renamed, GetField gives null and every test
            // fails in the constructor.
            foreach (string name in new[] { "xmlConfig", "m_hstServer" })
            {
                ((Hashtable)typeof(XmlConfig).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
        }

        [Fact]
        public void SetBrokerNode_FewerPortsThanHosts_LastPortCarriesOver()
        {
            // Three hosts but two ports: hostC takes the last port, 82, and servers are numbered
            // 0, 1, 2 in list order.
            XmlConfig.SetBrokerNode("hostA,hostB,hostC", "81,82", "");

            XmlConfig.ServerInfo[] servers = XmlConfig.GetAllServer().OrderBy(s => s.ServerId).ToArray();
            Assert.Equal(new[] { "hostA:81:0", "hostB:82:1", "hostC:82:2" }, servers.Select(s => s.IpAddr + ":" + s.Port + ":" + s.ServerId));
            XmlConfig.ServerInfo broker = XmlConfig.GetBrokerNode();
            // The broker gets the first host and port but ServerId 1, not the 0 it has in the
            // server list.
            Assert.Equal("hostA:81:1", broker.IpAddr + ":" + broker.Port + ":" + broker.ServerId);
        }

        [Fact]
        public void GetServer_FindsById_OrNull()
        {
            // A single port serves both hosts, giving servers 0 (hostA) and 1 (hostB).
            XmlConfig.SetBrokerNode("hostA,hostB", "81", "");

            Assert.Equal("hostB", XmlConfig.GetServer("1").Value.IpAddr);
            Assert.Equal("81", XmlConfig.GetServer("1").Value.Port);
            // Only ids 0 and 1 exist, so id 2 gives null.
            Assert.Null(XmlConfig.GetServer("2"));
        }

        [Fact]
        public void GetXmlConfigInfo_BeforeAnyRead_GivesDefaults()
        {
            Assert.Equal("http", XmlConfig.GetXmlConfigInfo(XmlConfig.SRV_PROTCOL));
            Assert.Equal("30000", XmlConfig.GetXmlConfigInfo(XmlConfig.REQ_TIMEOUT));
            Assert.Equal("", XmlConfig.GetXmlConfigInfo(XmlConfig.SETTING_STARTPAGE));
        }

        [Fact]
        public void SetXmlConfigInfo_BeforeAnyRead_KeepsDefaults()
        {
            // Setting one key before any read does not clear the other defaults.
            XmlConfig.SetXmlConfigInfo(XmlConfig.SETTING_STARTPAGE, "2");

            Assert.Equal("2", XmlConfig.GetXmlConfigInfo(XmlConfig.SETTING_STARTPAGE));
            Assert.Equal("http", XmlConfig.GetXmlConfigInfo(XmlConfig.SRV_PROTCOL));
        }

        [Fact]
        public void XmlWrite_WritesEveryKey()
        {
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                // Mono takes LocalApplicationData from XDG_DATA_HOME.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                // A fresh folder under the temporary directory, created before the write.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Lorvolin");
                Directory.CreateDirectory(folder);
                XmlConfig.SetXmlConfigInfo(XmlConfig.REQ_TIMEOUT, "5000");

                XmlConfig.XmlWrite();

                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(folder, "FaceMatchingConfig.xml"));
                Assert.Equal("5000", doc.SelectSingleNode("/config/request-timeout").InnerText);
                Assert.Equal("http", doc.SelectSingleNode("/config/server-protocol").InnerText);
                // The file holds eight settings elements, including the default ones never set
                // here.
                Assert.Equal(8, doc.DocumentElement.ChildNodes.Count);
            }
            finally
            {
                // Restoring null removes the variable if it was not set before.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
                if (Directory.Exists(dataHome))
                {
                    Directory.Delete(dataHome, true);
                }
            }
        }
    }
}
