using System;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Marks a property as a phone number (the grid offers to call it). The type also stands for
    /// the kind of a dynamic report field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PhoneNumber : Attribute
    {
    }

    /// <summary>
    /// Marks a property as an e-mail address (the grid offers to write to it).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class EmailAddress : Attribute
    {
    }

    /// <summary>
    /// Marks a property as the latitude of a place (map columns).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class Latitude : Attribute
    {
    }

    /// <summary>
    /// Marks a property as the longitude of a place (map columns).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class Longitude : Attribute
    {
    }

    /// <summary>
    /// An option offered only to installations with a subscription licence.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class SubscriptionOnlyAttribute : Attribute
    {
    }

    /// <summary>
    /// Says whether a class holds personal data (GDPR); its SensitiveData properties are masked
    /// unless the class is marked false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class HasSensitiveDataAttribute : Attribute
    {
        public HasSensitiveDataAttribute(bool hasSensitiveData = true)
        {
            HasSensitiveData = hasSensitiveData;
        }

        public bool HasSensitiveData { get; private set; }
    }

    /// <summary>
    /// The property a generic list editor edits on objects of the class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class GenericCrudPropertyAttribute : Attribute
    {
        public GenericCrudPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// The database column a property is stored in, when it differs from the property's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class DBFieldAttribute : Attribute
    {
        public DBFieldAttribute(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; private set; }
    }
}
