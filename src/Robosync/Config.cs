/*
 * Defines the XML-serialized job configuration. A Config root holds an observable list of SyncTask
 * entries, and each task carries its source list, destination, credentials, exclusion patterns,
 * status and log level. Each SourceItem wraps one path. Prepare must run before
 * isSourcesOnIODevice or NameMTPDevice are read, because only Prepare changes them from their
 * defaults of true and null. The two Plain properties carry XmlIgnore, so the serializer neither
 * writes nor reads them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;

namespace Robosync
{
    [Serializable()]
    [XmlRoot("Config")]
    public class Config
    {
        [XmlElement(ElementName = "Task")]
        public ObservableCollection<SyncTask> Task { get; set; }
        /// <summary>
        /// The collection is created here so a new Config starts with an empty, non-null task list.
        /// </summary>
        public Config()
        {
            Task = new System.Collections.ObjectModel.ObservableCollection<SyncTask>();
        }
    }

    [Serializable()]
    public class SyncTask
    {
        [XmlElement(DataType = "int", ElementName = "ID")]
        public int ID { get; set; }

        [XmlElement(DataType = "string", ElementName = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// XmlElement on a list writes each SourceItem as its own Source element directly under
        /// Task, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Source")]
        public List<SourceItem> Source { get; set; }

        [XmlElement(DataType = "string", ElementName = "Destination")]
        public string Destination { get; set; }

        [XmlElement(DataType = "string", ElementName = "AuthUser")]
        public string AuthUser { get; set; }

        [XmlIgnore]
        public string AuthUserPlain { get; set; }


        [XmlElement(DataType = "string", ElementName = "AuthPwd")]
        public string AuthPwd { get; set; }

        [XmlIgnore]
        public string AuthPwdPlain { get; set; }

        [XmlElement(DataType = "boolean", ElementName = "CreateStructur")]
        public bool CreateStructur { get; set; }

        [XmlElement(DataType = "string", ElementName = "XDir")]
        public string XDir { get; set; }

        [XmlElement(DataType = "string", ElementName = "XFile")]
        public string XFile { get; set; }

        [XmlElement(DataType = "string", ElementName = "Status")]
        public string Status { get; set; }

        [XmlElement(DataType = "string", ElementName = "Loglevel")]
        public string Loglevel { get; set; }

        /// <summary>
        /// Stays true unless Prepare finds an MTP source, and nothing in this class sets it back to
        /// true.
        /// </summary>
        private bool _SourcesOnIODevice = true;

        public SyncTask() { }
        /// <summary>
        /// Only this constructor sets Status to Waiting. The parameterless one, used when reading
        /// XML, leaves every property at its default.
        /// </summary>
        public SyncTask(int ID, string Name, List<SourceItem> Source, string Destination, bool CreateStructur, string XDir, string XFile, string Loglevel)
        {
            this.ID = ID;
            this.Name = Name;
            this.Source = Source;
            this.Destination = Destination;
            this.CreateStructur = CreateStructur;
            this.XDir = XDir;
            this.XFile = XFile;
            this.Loglevel = Loglevel;
            this.Status = "Waiting";
        }

        // prepare job to execute
        public void Prepare()
        {
            // Only Source[0] decides the device kind: an MTP@ prefix marks the whole task as MTP.
            // Example: MTP@Phone\Internal\DCIM splits on the backslash to MTP@Phone, then on @ to
            // Phone, which becomes NameMTPDevice.
            if (Source != null && Source.Count > 0)
            {
                if (Source[0].Path.StartsWith("MTP@"))
                {
                    _SourcesOnIODevice = false;
                    try
                    {
                        _nameMTPDevice = Source[0].Path.Split('\\')[0];
                        _nameMTPDevice = _nameMTPDevice.Split('@')[1];
                    }
                    catch (Exception)
                    {
                        throw new Exception("Not found MTP-Device name in source path {Source[0].Path}");
                    }
                }
            }
        }

        /// <summary>
        /// Read-only view of the flag set by Prepare. It is true for file-system sources and for
        /// tasks with no sources.
        /// </summary>
        public bool isSourcesOnIODevice
        {
            get
            {
                return this._SourcesOnIODevice;
            }
        }

        private string _nameMTPDevice;
        public string NameMTPDevice
        {
            get {
                return this._nameMTPDevice;
            }
        }
    }




    [Serializable()]
    public class SourceItem
    {
        [XmlElement(DataType = "string", ElementName = "Path")]
        public string Path { get; set; }

        public SourceItem() { }

        public SourceItem(string Path)
        {
            this.Path = Path;
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
