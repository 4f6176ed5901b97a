/*
 * Abstract base for module managers. It holds the XML element names they read and a helper that
 * pulls the timestamp element out of an XML string. Parse failures are logged to the console
 * instead of being thrown to callers.
 */
using System;
using System.Xml;

using System.Xml.Linq;
using Sources.Backend.Common;


namespace Sources.Backend.Manager
{
    public abstract class ModuleManagerBase
    {
        // config or data 
        protected readonly string KNodeTimestamp = "timestamp";
        protected readonly string KNodeModule = "modules";
        protected readonly string KNodeColor = "colors";
        protected readonly string KNodeNode = "node";
        protected readonly string KNodeUID = "uid";
        protected readonly string KNodeLabel = "label";
        protected readonly string KNodeStyle = "style";

        protected ModuleManagerBase()
        {
        }

        // based properties : data
        protected string Timestamp { get; set; }

        /// <summary>
        /// Parses the whole string and reads the root's timestamp element through
        /// Tool.elementValue. Malformed XML and any other exception are written to the console, and
        /// the method returns null instead of throwing.
        /// </summary>
        protected string TimestampFromXML(string dataxml)
        {
            // Stays null when parsing fails, so callers must handle a null result.
            string timestamp = null;

            try
            {
                // get xml module
                XDocument document = XDocument.Parse(dataxml);

                timestamp = Tool.elementValue(document.Root, KNodeTimestamp);

            }
            catch(XmlException ex)
            {
                ConsoleManager.Instance.WriteLine("----- ModuleManagerBase::TimestampFromXML XmlException: " + ex);
            }
            catch(Exception ex)
            {
                ConsoleManager.Instance.WriteLine("----- ModuleManagerBase::TimestampFromXML Exception: " + ex);
            }

            return timestamp;
        }
    }
}
