namespace RenlaTra.AddOns.Common.CRMServiceLink {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WhoAmIRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveLicenseCountRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveUserPrivilegesRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class Request {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(WhoAmIResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveLicenseCountResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveUserPrivilegesResponse))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class Response {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class WhoAmIRequest : Request {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class WhoAmIResponse : Response {
        
        /// <remarks/>
        public System.Guid UserId;
        
        /// <remarks/>
        public System.Guid BusinessUnitId;
        
        /// <remarks/>
        public System.Guid OrganizationId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveRequest : Request {
        
        /// <remarks/>
        public TargetRetrieve Target;
        
        /// <remarks/>
        public ColumnSetBase ColumnSet;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveResponse : Response {
        
        /// <remarks/>
        public BusinessEntity BusinessEntity;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveLicenseCountRequest : Request {
        
        /// <remarks/>
        public System.Guid OrganizationId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveLicenseCountResponse : Response {
        
        /// <remarks/>
        public int AvailableCount;
        
        /// <remarks/>
        public int GrantedLicenseCount;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveUserPrivilegesRequest : Request {
        
        /// <remarks/>
        public System.Guid UserId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class RetrieveUserPrivilegesResponse : Response {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("RolePrivilege")]
        public RolePrivilege[] RolePrivileges;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class RolePrivilege {
        
        /// <remarks/>
        public System.Guid PrivilegeId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TargetRetrieveBusinessUnit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TargetRetrieveSystemUser))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TargetRetrieveOrganization))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class TargetRetrieve {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrieveBusinessUnit : TargetRetrieve {
        
        /// <remarks/>
        public System.Guid EntityId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrieveSystemUser : TargetRetrieve {
        
        /// <remarks/>
        public System.Guid EntityId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class TargetRetrieveOrganization : TargetRetrieve {
        
        /// <remarks/>
        public System.Guid EntityId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ColumnSet))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public abstract class ColumnSetBase {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ColumnSet : ColumnSetBase {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public string[] Attributes;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public abstract class QueryBase {
        
        /// <remarks/>
        public string EntityName;
        
        /// <remarks/>
        public ColumnSetBase ColumnSet;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(businessunit))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(systemuser))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(organization))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class BusinessEntity {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class BusinessEntityCollection {
        
        /// <remarks/>
        public string EntityName;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public BusinessEntity[] BusinessEntities;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class businessunit : BusinessEntity {
        
        /// <remarks/>
        public string name;
        
        /// <remarks/>
        public Lookup organizationid;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class systemuser : BusinessEntity {
        
        /// <remarks/>
        public string fullname;
        
        /// <remarks/>
        public Lookup organizationid;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class organization : BusinessEntity {
        
        /// <remarks/>
        public string name;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Lookup))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public abstract class CrmReference {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public System.Guid Value;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class Lookup : CrmReference {
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public enum SearchDirection {
        
        /// <remarks/>
        Forward,
        
        /// <remarks/>
        Backward,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum OrderType {
        
        /// <remarks/>
        Ascending,
        
        /// <remarks/>
        Descending,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum ConditionOperator {
        
        /// <remarks/>
        Equal,
        
        /// <remarks/>
        NotEqual,
        
        /// <remarks/>
        GreaterThan,
        
        /// <remarks/>
        LessThan,
        
        /// <remarks/>
        GreaterEqual,
        
        /// <remarks/>
        LessEqual,
        
        /// <remarks/>
        Like,
        
        /// <remarks/>
        NotLike,
        
        /// <remarks/>
        In,
        
        /// <remarks/>
        NotIn,
        
        /// <remarks/>
        Null,
        
        /// <remarks/>
        NotNull,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum LogicalOperator {
        
        /// <remarks/>
        And,
        
        /// <remarks/>
        Or,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public enum JoinOperator {
        
        /// <remarks/>
        Inner,
        
        /// <remarks/>
        LeftOuter,
        
        /// <remarks/>
        Natural,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum SecurityPrincipalType {
        
        /// <remarks/>
        User,
        
        /// <remarks/>
        Team,
    }
    
    /// <remarks/>
    [System.FlagsAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public enum AccessRights {
        
        /// <remarks/>
        ReadAccess = 1,
        
        /// <remarks/>
        WriteAccess = 2,
        
        /// <remarks/>
        AppendAccess = 4,
        
        /// <remarks/>
        AppendToAccess = 8,
        
        /// <remarks/>
        CreateAccess = 16,
        
        /// <remarks/>
        DeleteAccess = 32,
        
        /// <remarks/>
        ShareAccess = 64,
        
        /// <remarks/>
        AssignAccess = 128,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public enum TimeCode {
        
        /// <remarks/>
        Available,
        
        /// <remarks/>
        Busy,
        
        /// <remarks/>
        Unavailable,
        
        /// <remarks/>
        Filter,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public enum SubCode {
        
        /// <remarks/>
        Unspecified,
        
        /// <remarks/>
        Schedulable,
        
        /// <remarks/>
        Committed,
        
        /// <remarks/>
        Uncommitted,
        
        /// <remarks/>
        Break,
        
        /// <remarks/>
        Holiday,
        
        /// <remarks/>
        Vacation,
        
        /// <remarks/>
        Appointment,
    }
}
