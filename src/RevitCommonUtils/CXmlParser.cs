/*
 * Loads an XML document from a text reader or a file path, or builds a new one with a declaration
 * and an empty root, and keeps it for queries and saving. Each open or create method builds a
 * fresh XmlDocument and stores it only on success; on failure it records the exception message and
 * returns false. The query methods go through navigatorToElement, which takes the first XPath
 * match. queryDoubleValue reads the text through queryStringValue and converts it. A document must
 * be opened or created before navigator, the queries or saveXmlFile are used.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Welvidor.RevitCommonUtils
{
    /// <summary>
    /// Wraps one XML document: opens it from a reader or a file, or creates it with a root
    /// element, answers XPath queries on it and saves it. The document stays editable, so
    /// navigator and the navigators returned by navigatorToElement can append to it.
    /// </summary>
    public class CXmlParser : IDisposable
    {
        private XmlDocument m_xmlDoc;
        /// <summary>
        /// Message of the last failure; a later success doesn't clear it.
        /// </summary>
        private string m_errorDesc;

        public CXmlParser()
        {
            m_xmlDoc = null;
            m_errorDesc = "";
        }

        public bool openXmlForRead(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(textReader);
            }
            catch (Exception e)
            {
                m_errorDesc = e.Message;
                return false;
            }
            // Assigned only after Load succeeds, so a failed open keeps the document held before.
            m_xmlDoc = xmlDoc;
            return true;
        }

        public bool openXmlForRead(string filePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(filePath);
            }
            catch (Exception e)
            {
                m_errorDesc = e.Message;
                return false;
            }
            m_xmlDoc = xmlDoc;
            return true;
        }

        public bool openXmlFileForWrite(string filePath)
        {
            // Opening for writing is the same load; edits made through navigators are written by
            // saveXmlFile.
            return openXmlForRead(filePath);
        }

        public bool createXmlFile(string rootName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // The declaration must be appended before the root element.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
                xmlDoc.AppendChild(xmlDoc.CreateElement(rootName));
            }
            catch (Exception e)
            {
                m_errorDesc = e.Message;
                return false;
            }
            m_xmlDoc = xmlDoc;
            return true;
        }

        public bool saveXmlFile(string filePath)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            try
            {
                // Disposing the writer flushes and closes the file before success is reported.
                using (XmlWriter writer = XmlWriter.Create(filePath, settings))
                {
                    m_xmlDoc.Save(writer);
                }
            }
            catch (Exception e)
            {
                m_errorDesc = e.Message;
                return false;
            }
            return true;
        }

        public string errorDesc()
        {
            return m_errorDesc;
        }

        // Editable navigator on the root element
        public XPathNavigator navigator
        {
            get { return m_xmlDoc.DocumentElement.CreateNavigator(); }
        }

        // A navigator of its own on the first node that matches, or null
        public XPathNavigator navigatorToElement(string xpath)
        {
            // The XPath is evaluated from the document node, so absolute paths such as
            // "/Root/Item" match from the top.
            XPathNavigator nav = m_xmlDoc.CreateNavigator().SelectSingleNode(xpath);
            if (nav == null)
            {
                return null;
            }
            return nav.Clone();
        }

        public bool queryStringValue(string xpath, ref string value)
        {
            XPathNavigator nav = navigatorToElement(xpath);
            if (nav == null)
            {
                return false;
            }
            // For an element this is all its descendant text joined; for an attribute, its value.
            value = nav.Value;
            return true;
        }

        public bool queryDoubleValue(string xpath, ref double value)
        {
            string text = null;
            if (queryStringValue(xpath, ref text) == false)
            {
                return false;
            }
            // Text that isn't a number still returns true, with value 0; "1,5" gives 1.5.
            value = StaticUtils.StringToDouble(text);
            return true;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_xmlDoc = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
