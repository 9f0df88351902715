/*
 * Models report file selection as a tree and writes it out as XML. A DataFileElement holds
 * FileTypeElements, and each of those holds FileNameElements. Calling ToXML on the outer object
 * walks the tree and builds a DataFile element that wraps FileTypes, which in turn wrap FileNames.
 * The Add methods and the list setters store copies made by the copy constructors, so the filled
 * tree does not share element objects with the lists it came from. The internal
 * InternalApplication, InternalCategory and InternalReport types form a separate tree in which
 * each parent keeps a running count of the reports beneath it.
 */
using System.Collections.Generic;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Business.CRE;
using Sage.Logging;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// The string fields start as empty rather than null. This matters because ToXML puts each
    /// string into an XAttribute, and XAttribute will not accept a null value.
    /// </summary>
    public class FileTypeElement
    {
        private string _typeDescriptor = string.Empty;
        private string _fileExtension = string.Empty;
        private ushort _minSelected = 0;
        /// <summary>
        /// The selection bounds start at the full ushort range, 0 and 65535. The setters store
        /// whatever ushort they are given.
        /// </summary>
        private ushort _maxSelected = ushort.MaxValue;
        private string _location = string.Empty;
        private List<FileNameElement> _fileNameElements = new List<FileNameElement>();

        public string TypeDescriptor
        {
            get
            {
                return _typeDescriptor;
            }
            set
            {
                _typeDescriptor = value;
            }
        }
        public string FileExtension
        {
            get
            {
                return _fileExtension;
            }
            set
            {
                _fileExtension = value;
            }
        }
        public ushort MinSelected
        {
            get
            {
                return _minSelected;
            }
            set
            {
                _minSelected = value;
            }
        }
        public ushort MaxSelected
        {
            get
            {
                return _maxSelected;
            }
            set
            {
                _maxSelected = value;
            }
        }
        public string FileLocation
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
            }
        }
        /// <summary>
        /// The getter replaces a null field with an empty list, so callers can always Add to
        /// whatever it returns.
        /// </summary>
        public List<FileNameElement> FileNameElements
        {
            get
            {
                if (_fileNameElements == null)
                {
                    _fileNameElements = new List<FileNameElement>();
                }

                return _fileNameElements;
            }

            // The setter builds a new list before it reads value. As a result, assigning an
            // element's own list back to it still works: the old list is iterated and each item is
            // copied into the fresh list through AddFileNameElement. Any list a caller got from
            // the getter earlier is no longer attached to this object.
            set
            {
                _fileNameElements = new List<FileNameElement>();
                foreach (var fileNameElement in value)
                {
                    AddFileNameElement(fileNameElement);
                }
            }
        }

        public FileTypeElement(string typeDescriptor, string fileExtn, ushort minSelected, ushort maxSelected,
            string location, List<FileNameElement> fileNameElements)
        {
            TypeDescriptor = typeDescriptor;
            FileExtension = fileExtn;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileLocation = location;
            FileNameElements = fileNameElements;
        }

        /// <summary>
        /// The strings are appended to the list created by the field initializer, and each one
        /// becomes a new FileNameElement.
        /// </summary>
        public FileTypeElement(string typeDescriptor, string fileExtn, ushort minSelected, ushort maxSelected,
            string location, List<string> filenames)
        {
            TypeDescriptor = typeDescriptor;
            FileExtension = fileExtn;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileLocation = location;
            AddFileNameElements(filenames);
        }

        /// <summary>
        /// The source's name list goes through the FileNameElements setter, which copies every
        /// FileNameElement. Changing a name in the copy leaves the source unchanged.
        /// </summary>
        public FileTypeElement(FileTypeElement fileTypeElement) :
            this(fileTypeElement.TypeDescriptor, fileTypeElement.FileExtension, fileTypeElement.MinSelected,
                 fileTypeElement.MaxSelected, fileTypeElement.FileLocation,
                 fileTypeElement.FileNameElements)
        {
        }

        /// <summary>
        /// All fields keep their initializer defaults: empty strings, bounds 0 to 65535, and an
        /// empty name list.
        /// </summary>
        public FileTypeElement()
        {
        }

        /// <summary>
        /// The element is copied rather than stored, so the caller's instance stays independent of
        /// this list.
        /// </summary>
        public void AddFileNameElement(FileNameElement fileNameElement)
        {
            FileNameElements.Add(new FileNameElement(fileNameElement));
        }

        public void AddFileNameElement(string fileName)
        {
            FileNameElements.Add(new FileNameElement(fileName));
        }

        public void AddFileNameElements(List<FileNameElement> fileNameElements)
        {
            foreach (FileNameElement filenameElement in fileNameElements)
            {    
                AddFileNameElement(filenameElement);
            }
        }

        public void AddFileNameElements(List<string> filenames)
        {
            foreach (string filename in filenames)
            {
                AddFileNameElement(filename);
            }
        }

        /// <summary>
        /// Builds, for example, FileType TypeDescriptor="Data" FileExtension="DAT" MinSelected="0"
        /// MaxSelected="65535" Location="" wrapping FileNames, which contains one FileName element
        /// per stored name, in list order.
        /// </summary>
        public System.Xml.Linq.XElement ToXML()
        {
            List<System.Xml.Linq.XElement> fileNames = new List<System.Xml.Linq.XElement>();

            foreach (FileNameElement fileName in this.FileNameElements)
            {
                fileNames.Add(new System.Xml.Linq.XElement(fileName.ToXML()));
            }

            // The XML attribute is named Location, not FileLocation like the property, so anything
            // that reads this XML has to use that name.
            return new System.Xml.Linq.XElement("FileType", new System.Xml.Linq.XAttribute("TypeDescriptor", this.TypeDescriptor),
                new System.Xml.Linq.XAttribute("FileExtension", this.FileExtension),
                new System.Xml.Linq.XAttribute("MinSelected", this.MinSelected),
                new System.Xml.Linq.XAttribute("MaxSelected", this.MaxSelected),
                new System.Xml.Linq.XAttribute("Location", this.FileLocation),
                new System.Xml.Linq.XElement("FileNames", fileNames.ToArray())
                );
        }

        /// <summary>
        /// Returns the indented XML text produced by XElement.ToString, not a plain summary of the
        /// values.
        /// </summary>
        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }

    /// <summary>
    /// One file name of a file type.
    /// </summary>
    public class FileNameElement
    {
        private string _fileName = string.Empty;

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// The name is stored exactly as given; no trimming or checks are applied.
        /// </summary>
        public FileNameElement(string fileName)
        {
            FileName = fileName;
        }

        public FileNameElement(FileNameElement fileNameElement) :
            this(fileNameElement.FileName)
        {
        }

        /// <summary>
        /// For the name "a.dat" this produces a FileName element with Name="a.dat".
        /// </summary>
        public System.Xml.Linq.XElement ToXML()
        {
            return new System.Xml.Linq.XElement("FileName", new System.Xml.Linq.XAttribute("Name", this.FileName));
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }

    /// <summary>
    /// One report of an InternalCategory.
    /// </summary>
    internal class InternalReport
    {
    }

    /// <summary>
    /// Reports is created on first access. _numReportNames counts only the reports added through
    /// AddReport, so anything placed directly into Reports is not counted.
    /// </summary>
    internal class InternalCategory
    {
        public string _subMenu = string.Empty;
        private List<InternalReport> _reportNames;
        /// <summary>
        /// A ushort, so it can hold at most 65535.
        /// </summary>
        public ushort _numReportNames = 0;
        public List<InternalReport> Reports
        {
            get
            {
                if (_reportNames == null)
                {
                    _reportNames = new List<InternalReport>();
                }

                return _reportNames;
            }
        }

        public void AddReport(InternalReport newReport)
        {
            this.Reports.Add(newReport);
            this._numReportNames++;
        }
    }

    /// <summary>
    /// Totals the report counts of its categories; the totals are taken at the moment each category
    /// is added.
    /// </summary>
    internal class InternalApplication
    {
        public string _applAbbr = string.Empty;
        public string _applName = string.Empty;
        private List<InternalCategory> _reportCategories;
        public ushort _numReportNames = 0;

        public List<InternalCategory> Categories
        {
            get
            {
                if (_reportCategories == null)
                {
                    _reportCategories = new List<InternalCategory>();
                }

                return _reportCategories;
            }
        }

        public void AddCategory(InternalCategory newCat)
        {
            this.Categories.Add(newCat);
            // This adds the category's count as it stands right now. If a category holding 3
            // reports is added and then receives 2 more, the application total still shows 3.
            this._numReportNames += newCat._numReportNames;
        }
    }

    /// <summary>
    /// The top of the file selection tree. It holds a record selector, selection bounds (0 to 65535
    /// by default) and the file types that can be chosen.
    /// </summary>
    public class DataFileElement
    {
        private string _recordSelector = string.Empty;
        private ushort _minSelected = 0;
        private ushort _maxSelected = ushort.MaxValue;
        private List<FileTypeElement> _fileTypeElements = new List<FileTypeElement>();

        public string RecordSelector
        {
            get
            {
                return _recordSelector;
            }
            set
            {
                _recordSelector = value;
            }
        }
        public ushort MinSelected
        {
            get
            {
                return _minSelected;
            }
            set
            {
                _minSelected = value;
            }
        }
        public ushort MaxSelected
        {
            get
            {
                return _maxSelected;
            }
            set
            {
                _maxSelected = value;
            }
        }

        public List<FileTypeElement> FileTypeElements
        {
            get
            {
                if (_fileTypeElements == null)
                {
                    _fileTypeElements = new List<FileTypeElement>();
                }

                return _fileTypeElements;
            }

            // Works like FileTypeElement.FileNameElements: it creates a fresh list, then copies
            // each FileTypeElement. Each of those copies also copies its own FileNameElements, so
            // the whole tree is duplicated.
            set
            {
                _fileTypeElements = new List<FileTypeElement>();
                foreach (var fileTypeElement in value)
                {
                    AddFileTypeElement(fileTypeElement);
                }
            }
        }

        public DataFileElement(string recordSelector, ushort minSelected, ushort maxSelected,
            List<FileTypeElement> fileTypeElements)
        {
            RecordSelector = recordSelector;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileTypeElements = fileTypeElements;
        }

        /// <summary>
        /// Uses the FileTypeElements setter, so the new object is a deep copy down to the file
        /// names.
        /// </summary>
        public DataFileElement(DataFileElement dataFileElement) :
            this(dataFileElement.RecordSelector, dataFileElement.MinSelected, dataFileElement.MaxSelected,
                 dataFileElement.FileTypeElements)
        {
        }

        public DataFileElement()
        {
        }

        public void AddFileTypeElement(FileTypeElement fileTypeElement)
        {
            // Goes through the FileTypeElement copy constructor, which also copies that type's
            // FileNameElements.
            FileTypeElements.Add(new FileTypeElement(fileTypeElement));
        }

        public void AddFileTypeElements(List<FileTypeElement> fileTypeElements)
        {
            foreach (FileTypeElement fileTypeElement in fileTypeElements)
            {
                AddFileTypeElement(fileTypeElement);
            }
        }

        /// <summary>
        /// Wraps the output of each FileTypeElement.ToXML in a FileTypes element, under a DataFile
        /// element that carries RecordSelector, MinSelected and MaxSelected as attributes.
        /// </summary>
        public System.Xml.Linq.XElement ToXML()
        {
            List<System.Xml.Linq.XElement> fileTypeElements = new List<System.Xml.Linq.XElement>();

            foreach (FileTypeElement fileType in this.FileTypeElements)
            {
                fileTypeElements.Add(new System.Xml.Linq.XElement(fileType.ToXML()));
            }

            return new System.Xml.Linq.XElement("DataFile", new System.Xml.Linq.XAttribute("RecordSelector", this.RecordSelector),
                new System.Xml.Linq.XAttribute("MinSelected", this.MinSelected),
                new System.Xml.Linq.XAttribute("MaxSelected", this.MaxSelected),
                new System.Xml.Linq.XElement("FileTypes", fileTypeElements.ToArray())
                );
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }
}
