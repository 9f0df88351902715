/*
 * Collects contact fields in one flat object and converts it into one of four data contract types:
 * job, vendor, company or person. Callers fill the properties they have and then call one GetAs
 * method. That method records the chosen kind in Type and passes a fixed subset of the properties,
 * by position, to that contract's constructor. Properties a contract does not take are ignored,
 * and properties never set are passed as null.
 */
using System;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.MINOVIO.ReportAccessor
{
    internal class InternalContact
    {
        #region Properties

        /// <summary>
        /// All properties start as null and nothing here checks them; each contract constructor
        /// receives whatever was set.
        /// </summary>
        public string UniqueIdentifier { get; set; }
        public string ParentCompany { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public ContactType Type { get; set; }
        public string BusinessType { get; set; }
        public string[] BusinessEnterpriseType { get; set; }
        public string[] Trades { get; set; }
        public string Region { get; set; }
        public string Location { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        public string Mobile { get; set; }
        public string Pager { get; set; }
        public string Email { get; set; }
        public string WebAddress { get; set; }

        #endregion // Properties.

        #region Conversion to data contract objects

        /// <summary>
        /// Person contacts take the phone, email and web fields plus ParentCompany and Description,
        /// but no address lines, region, trades or business type.
        /// </summary>
        private PersonContact GetPersonContact()
        {
            // Arguments are positional and almost all strings, so swapping two of them here would
            // still compile and would silently exchange the values.
            return new PersonContact(UniqueIdentifier,
                                        ParentCompany,
                                        Name,
                                        Description,
                                        Phone,
                                        Extension,
                                        Fax,
                                        Mobile,
                                        Pager,
                                        Email,
                                        WebAddress,
                                        Status);
        }

        /// <summary>
        /// Company contacts take all four address lines, Region, Location, Trades and
        /// BusinessEnterpriseType, but no ParentCompany, Description, Mobile or Extension; Country
        /// is passed before PostalCode in this argument list.
        /// </summary>
        private CompanyContact GetCompanyContact()
        {
            return new CompanyContact(UniqueIdentifier,
                                        Name,
                                        Trades,
                                        BusinessEnterpriseType,
                                        Region,
                                        Location,
                                        Address1,
                                        Address2,
                                        Address3,
                                        Address4,
                                        City,
                                        State,
                                        Country,
                                        PostalCode,
                                        Phone,
                                        Fax,
                                        Email,
                                        WebAddress,
                                        Status);
        }

        /// <summary>
        /// Jobs take only the first two address lines plus Mobile, with no ParentCompany, Email or
        /// web address. Country is passed too and stays null when a caller, such as
        /// JobListProvider, does not set it.
        /// </summary>
        private Job GetJobContact()
        {
            return new Job(UniqueIdentifier,
                            Name,
                            Description,
                            Address1,
                            Address2,
                            City,
                            State,
                            Country,
                            PostalCode,
                            Phone,
                            Fax,
                            Mobile,
                            Status);
        }

        /// <summary>
        /// Vendors take ParentCompany, Description and BusinessType with two address lines, Mobile
        /// and the phone numbers, but no Email or web address.
        /// </summary>
        private Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.Vendor GetVendorContact()
        {
            return new Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.Vendor(UniqueIdentifier,
                                                                                            ParentCompany,
                                                                                            Name,
                                                                                            Description,
                                                                                            BusinessType,
                                                                                            Address1,
                                                                                            Address2,
                                                                                            City,
                                                                                            State,
                                                                                            Country,
                                                                                            PostalCode,
                                                                                            Phone,
                                                                                            Fax,
                                                                                            Mobile,
                                                                                            Status);
        }

        /// <summary>
        /// Type is set on this object only; none of the constructors above receive it, so it
        /// records the kind of the most recent conversion. Calling a second GetAs method on the
        /// same object changes Type to that kind.
        /// </summary>
        public Job GetAsJob()
        {
            Type = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ContactType.Job;
            return GetJobContact();
        }

        public Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.Vendor GetAsVendor()
        {
            Type = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ContactType.Vendor;
            return GetVendorContact();
        }

        public CompanyContact GetAsCompany()
        {
            Type = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ContactType.Company;
            return GetCompanyContact();
        }

        /// <summary>
        /// Persons take no address fields, so a contact filled for a company loses its address when
        /// converted this way.
        /// </summary>
        public  PersonContact GetAsPerson()
        {
            Type = Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ContactType.Person;
            return GetPersonContact();
        }

    #endregion

    }
}
