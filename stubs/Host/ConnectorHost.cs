/*
 * Stand-in for the connector host's interface assembly: the entry point it calls through
 * (IEntityRetrieval) and the data contracts it reads back. Each contract keeps its constructor
 * arguments as read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

namespace Sage.CRE.CloudConnector.Integration.Interfaces
{
    public interface IEntityRetrieval
    {
        GetJobsResponse GetJobs(string username, SecureString password, string dataFolderPath, string hashValue);

        GetVendorsResponse GetVendors(string username, SecureString password, string dataFolderPath, string hashValue);

        GetContactsResponse GetContacts(string username, SecureString password, string dataFolderPath, string hashValue);
    }
}

namespace Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts
{
    public enum ContactType
    {
        Job,
        Vendor,
        Company,
        Person
    }

    public class ErrorInformation
    {
        public ErrorInformation(string technicalDescription, string friendlyMessage)
        {
            TechnicalDescription = technicalDescription;
            FriendlyMessage = friendlyMessage;
        }

        public string TechnicalDescription { get; }
        public string FriendlyMessage { get; }
    }

    public class Job
    {
        public Job(string uniqueIdentifier, string name, string description, string address1, string address2,
            string city, string state, string country, string postalCode, string phone, string fax, string mobile,
            string status)
        {
            UniqueIdentifier = uniqueIdentifier;
            Name = name;
            Description = description;
            Address1 = address1;
            Address2 = address2;
            City = city;
            State = state;
            Country = country;
            PostalCode = postalCode;
            Phone = phone;
            Fax = fax;
            Mobile = mobile;
            Status = status;
        }

        public string UniqueIdentifier { get; }
        public string Name { get; }
        public string Description { get; }
        public string Address1 { get; }
        public string Address2 { get; }
        public string City { get; }
        public string State { get; }
        public string Country { get; }
        public string PostalCode { get; }
        public string Phone { get; }
        public string Fax { get; }
        public string Mobile { get; }
        public string Status { get; }
    }

    public class Vendor
    {
        public Vendor(string uniqueIdentifier, string parentCompany, string name, string description,
            string businessType, string address1, string address2, string city, string state, string country,
            string postalCode, string phone, string fax, string mobile, string status)
        {
            UniqueIdentifier = uniqueIdentifier;
            ParentCompany = parentCompany;
            Name = name;
            Description = description;
            BusinessType = businessType;
            Address1 = address1;
            Address2 = address2;
            City = city;
            State = state;
            Country = country;
            PostalCode = postalCode;
            Phone = phone;
            Fax = fax;
            Mobile = mobile;
            Status = status;
        }

        public string UniqueIdentifier { get; }
        public string ParentCompany { get; }
        public string Name { get; }
        public string Description { get; }
        public string BusinessType { get; }
        public string Address1 { get; }
        public string Address2 { get; }
        public string City { get; }
        public string State { get; }
        public string Country { get; }
        public string PostalCode { get; }
        public string Phone { get; }
        public string Fax { get; }
        public string Mobile { get; }
        public string Status { get; }
    }

    public class PersonContact
    {
        public PersonContact(string uniqueIdentifier, string parentCompany, string name, string description,
            string phone, string extension, string fax, string mobile, string pager, string email,
            string webAddress, string status)
        {
            UniqueIdentifier = uniqueIdentifier;
            ParentCompany = parentCompany;
            Name = name;
            Description = description;
            Phone = phone;
            Extension = extension;
            Fax = fax;
            Mobile = mobile;
            Pager = pager;
            Email = email;
            WebAddress = webAddress;
            Status = status;
        }

        public string UniqueIdentifier { get; }
        public string ParentCompany { get; }
        public string Name { get; }
        public string Description { get; }
        public string Phone { get; }
        public string Extension { get; }
        public string Fax { get; }
        public string Mobile { get; }
        public string Pager { get; }
        public string Email { get; }
        public string WebAddress { get; }
        public string Status { get; }
    }

    public class CompanyContact
    {
        public CompanyContact(string uniqueIdentifier, string name, string[] trades, string[] businessEnterpriseTypes,
            string region, string location, string address1, string address2, string address3, string address4,
            string city, string state, string country, string postalCode, string phone, string fax, string email,
            string webAddress, string status)
        {
            UniqueIdentifier = uniqueIdentifier;
            Name = name;
            Trades = trades;
            BusinessEnterpriseTypes = businessEnterpriseTypes;
            Region = region;
            Location = location;
            Address1 = address1;
            Address2 = address2;
            Address3 = address3;
            Address4 = address4;
            City = city;
            State = state;
            Country = country;
            PostalCode = postalCode;
            Phone = phone;
            Fax = fax;
            Email = email;
            WebAddress = webAddress;
            Status = status;
        }

        public string UniqueIdentifier { get; }
        public string Name { get; }
        public string[] Trades { get; }
        public string[] BusinessEnterpriseTypes { get; }
        public string Region { get; }
        public string Location { get; }
        public string Address1 { get; }
        public string Address2 { get; }
        public string Address3 { get; }
        public string Address4 { get; }
        public string City { get; }
        public string State { get; }
        public string Country { get; }
        public string PostalCode { get; }
        public string Phone { get; }
        public string Fax { get; }
        public string Email { get; }
        public string WebAddress { get; }
        public string Status { get; }
    }

    /// <summary>
    /// What every response holds: on success the warnings, the hash and whether it is the one the
    /// caller passed; on failure the errors and when to try again.
    /// </summary>
    public abstract class EntityResponse
    {
        protected EntityResponse(IEnumerable<string> warnings, string hashValue, bool hashUnchanged)
        {
            Warnings = warnings.ToArray();
            HashValue = hashValue;
            HashUnchanged = hashUnchanged;
            Errors = new ErrorInformation[0];
        }

        protected EntityResponse(IEnumerable<ErrorInformation> errors, TimeSpan retryInterval, IEnumerable<string> warnings)
        {
            Errors = errors.ToArray();
            RetryInterval = retryInterval;
            Warnings = warnings.ToArray();
        }

        public string[] Warnings { get; }
        public string HashValue { get; }
        public bool HashUnchanged { get; }
        public ErrorInformation[] Errors { get; }
        public TimeSpan RetryInterval { get; }
    }

    public class GetJobsResponse : EntityResponse
    {
        public GetJobsResponse(List<string> warnings, string hashValue, bool hashUnchanged, Job[] jobs)
            : base(warnings, hashValue, hashUnchanged)
        {
            Jobs = jobs;
        }

        public GetJobsResponse(List<ErrorInformation> errors, TimeSpan retryInterval, List<string> warnings)
            : base(errors, retryInterval, warnings)
        {
        }

        public Job[] Jobs { get; }
    }

    public class GetVendorsResponse : EntityResponse
    {
        public GetVendorsResponse(List<string> warnings, string hashValue, bool hashUnchanged, Vendor[] vendors)
            : base(warnings, hashValue, hashUnchanged)
        {
            Vendors = vendors;
        }

        public GetVendorsResponse(List<ErrorInformation> errors, TimeSpan retryInterval, List<string> warnings)
            : base(errors, retryInterval, warnings)
        {
        }

        public Vendor[] Vendors { get; }
    }

    public class GetContactsResponse : EntityResponse
    {
        public GetContactsResponse(string[] warnings, string hashValue, bool hashUnchanged,
            CompanyContact[] companies, PersonContact[] persons)
            : base(warnings, hashValue, hashUnchanged)
        {
            Companies = companies;
            Persons = persons;
        }

        public GetContactsResponse(List<ErrorInformation> errors, TimeSpan retryInterval, List<string> warnings)
            : base(errors, retryInterval, warnings)
        {
        }

        public CompanyContact[] Companies { get; }
        public PersonContact[] Persons { get; }
    }
}
