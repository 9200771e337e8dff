/*
 * Plugs fields defined at run time into System.ComponentModel, so TypeDescriptor consumers see
 * them as ordinary properties of ExtendableObject types. The provider wraps the default descriptor
 * in ExtendableObjectCustomTypeDescriptor, building a template instance with default field values
 * when none is given. That descriptor gets a CustomField list from CustomFieldsGenerator and wraps
 * each field in a CustomFieldPropertyDescriptor, which reads and writes through the
 * ExtendableObject string indexer. Everything reads the GlobalVars dictionaries, so they must be
 * loaded before descriptors are requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ExtendableObjectTypeDescriptionProvider : TypeDescriptionProvider
    {
        /// <summary>
        /// Parent provider: base.GetTypeDescriptor delegates to it and returns the reflected
        /// properties that the custom fields are added to.
        /// </summary>
        private static TypeDescriptionProvider defaultTypeProvider = TypeDescriptor.GetProvider(typeof(ExtendableObject));

        public ExtendableObjectTypeDescriptionProvider()
            : base(defaultTypeProvider)
        {
        }

        public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            ICustomTypeDescriptor originalCD = base.GetTypeDescriptor(objectType, instance);

            // With no instance given, a template is built so custom fields can still be listed for
            // a bare type; if that yields null, the plain reflected descriptor is returned.
            if (instance == null)
                instance = this.generateObjectInstance(objectType);

            if (instance != null)
            {
                // The wrapping descriptor casts the instance to ExtendableObject, so any non-null
                // instance reaching here must be one.
                return new ExtendableObjectCustomTypeDescriptor(originalCD, instance);
            }

            return originalCD;
        }

        /// <summary>
        /// Sets the starting value of one extra field under the key "TableName.Name". String,
        /// LongText and Bitmap fields get an empty string, bool gets false and decimal gets 0. Any
        /// other type gets Activator.CreateInstance, which throws when the type has no public
        /// parameterless constructor. Example: an int field Qty in table Extra sets
        /// instance["Extra.Qty"] = 0.
        /// </summary>
        public static void FillCustomField(ExtendableObject instance, EntityExtraField f)
        {
            if (f.FieldType == typeof(string))
            {
                instance[f.TableName + "." + f.Name] = string.Empty;
            }
            else if (f.FieldType == typeof(bool))
            {
                instance[f.TableName + "." + f.Name] = false;
            }
            else if (f.FieldType == typeof(Bitmap))
            {
                instance[f.TableName + "." + f.Name] = "";
            }
            else if (f.FieldType == typeof(decimal))
            {
                instance[f.TableName + "." + f.Name] = new Decimal(0);
            }
            else if (f.FieldType == typeof(LongText))
            {
                instance[f.TableName + "." + f.Name] = string.Empty;
            }
            else
            {
                // Por defeito inicia a objetos do tipo TableReference
                instance[f.TableName + "." + f.Name] = Activator.CreateInstance(f.FieldType);
            }
        }

        /// <summary>
        /// Returns a template instance with every custom field present, or null when the type is
        /// null or abstract, when both global dictionaries are empty, or on any exception, which is
        /// logged. A type that is not an ExtendableObject fails the cast and is caught the same
        /// way.
        /// </summary>
        private object generateObjectInstance(Type extendedType)
        {
            try
            {
                if (extendedType == null)
                    return null;

                // Verifica se o tipo é abstrato e se tem as tabelas de campos personalizados e descritivos preenchidas
                if (extendedType.IsAbstract)
                    return null;

                // Recupera tabela de campos personalizados
                if (GlobalVars.GlobalDictionaryExtraTablesByType.Count == 0 && GlobalVars.GlobalDicItemAttribute.Count == 0)
                    return null;

                // Instancia o objeto
                ExtendableObject instance = (ExtendableObject)Activator.CreateInstance(extendedType);

                // With no tables under its own name, the first ExtendableObjectEquivalentAttribute
                // (inherited ones included) redirects the lookup to another type. Lookup uses the
                // short type Name, so two types with the same Name share tables.
                Type lookupType = extendedType;
                if (!GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(lookupType.Name))
                {
                    object[] attributes = lookupType.GetCustomAttributes(typeof(ExtendableObjectEquivalentAttribute), true);
                    if (attributes != null && attributes.Length > 0)
                        lookupType = ((ExtendableObjectEquivalentAttribute)attributes[0]).EquivalentType;
                }

                if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(lookupType.Name))
                {
                    // Campos personalizados
                    foreach (ExtraFieldsTable t in GlobalVars.GlobalDictionaryExtraTablesByType[lookupType.Name].Values)
                    {
                        // Only tables that have a field list and do not allow multiple registries
                        // get flat values. Fields are found under the table's full name but stored
                        // on the instance under t.Name plus the field name.
                        if (GlobalVars.GlobalDictionaryExtraFieldsByTable.ContainsKey(t.GetFullTableName()) &&
                            !t.AllowMultipleRegistries)
                        {
                            // Inicializa as colunas com os valores base
                            foreach (EntityExtraField f in GlobalVars.GlobalDictionaryExtraFieldsByTable[t.GetFullTableName()].Values)
                            {
                                // Same per-type defaults as FillCustomField.
                                if (f.FieldType == typeof(string))
                                {
                                    instance[t.Name + "." + f.Name] = string.Empty;
                                }
                                else if (f.FieldType == typeof(bool))
                                {
                                    instance[t.Name + "." + f.Name] = false;
                                }
                                else if (f.FieldType == typeof(Bitmap))
                                {
                                    instance[t.Name + "." + f.Name] = "";
                                }
                                else if (f.FieldType == typeof(decimal))
                                {
                                    instance[t.Name + "." + f.Name] = new Decimal(0);
                                }
                                else if (f.FieldType == typeof(LongText))
                                {
                                    instance[t.Name + "." + f.Name] = string.Empty;
                                }
                                else
                                {
                                    // Por defeito inicia a objetos do tipo TableReference
                                    instance[t.Name + "." + f.Name] = Activator.CreateInstance(f.FieldType);
                                }
                            }
                        }
                    }
                }

                // Campos de Atributos dos artigos
                if (instance is ItemAttributesHolder && GlobalVars.GlobalDicItemAttribute.Count > 0)
                {
                    foreach (ItemAttribute itemAttribute in GlobalVars.GlobalDicItemAttribute.Values)
                    {
                        // Each item attribute becomes a string value; for example, an attribute
                        // with Id 7 is stored under "AttributeId_7".
                        instance["AttributeId_" + itemAttribute.Id] = string.Empty;
                    }
                }

                // These two document types append their extra table reference values;
                // CustomFieldsGenerator gives the same two types matching fields through
                // Extensions.GetExtraTableReferenceFields.
                if (instance is ItemTransactionDocument)
                    ((ItemTransactionDocument)instance).AppendExtraTableReferences();
                else if (instance is SalesDocumentDetail)
                    ((SalesDocumentDetail)instance).AppendExtraTableReferences();

                return instance;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }
    }

    public static class CustomFieldsGenerator
    {
        // Custom fields and descriptive extra fields together
        internal static IEnumerable<CustomField> GenerateCustomFields(ExtendableObject instance)
        {
            // A new list is built on every call, in a fixed order: extra-table fields first, then
            // extra table references for the two document types, then item attribute fields.
            List<CustomField> customFields = new List<CustomField>();

            Type instanceType = instance.GetType();
            string lookupTypeName = instanceType.Name;

            if (!GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(instanceType.Name))
            {
                // Same equivalent-type redirect as generateObjectInstance, by name only. A null
                // EquivalentType throws on .Name, the exception is swallowed, and the type's own
                // name is kept.
                object[] attributes = instanceType.GetCustomAttributes(typeof(ExtendableObjectEquivalentAttribute), true);
                if (attributes != null && attributes.Length > 0)
                {
                    try
                    {
                        lookupTypeName = ((ExtendableObjectEquivalentAttribute)attributes[0]).EquivalentType.Name;
                    }
                    catch
                    {
                    }
                }
            }

            // A type with no tables and none of the other extra kinds yields an empty list, so its
            // descriptor shows only reflected properties.
            if (GlobalVars.GlobalDictionaryExtraTablesByType.ContainsKey(lookupTypeName))
            {
                foreach (ExtraFieldsTable t in GlobalVars.GlobalDictionaryExtraTablesByType[lookupTypeName].Values)
                    customFields.AddRange(t.GetCustomFields());
            }

            if (instance is ItemTransactionDocument || instance is SalesDocumentDetail)
                customFields.AddRange(Extensions.GetExtraTableReferenceFields());

            if (instance is ItemAttributesHolder)
                customFields.AddRange(((ItemAttributesHolder)instance).GetAttributeFields());

            return customFields;
        }

        private static Dictionary<Type, Type> equivalentTypes = new Dictionary<Type, Type>();
    }

    /// <summary>
    /// The custom field descriptors are built once in the constructor and appended to every
    /// GetProperties result.
    /// </summary>
    public class ExtendableObjectCustomTypeDescriptor : CustomTypeDescriptor
    {
        private List<PropertyDescriptor> customFields = new List<PropertyDescriptor>();

        public ExtendableObjectCustomTypeDescriptor(ICustomTypeDescriptor parent, object instance)
            : base(parent)
        {
            // Throws InvalidCastException if the instance is not an ExtendableObject.
            ExtendableObject custom = (ExtendableObject)instance;

            customFields.AddRange(CustomFieldsGenerator.GenerateCustomFields(custom)
                                        .Select(f => new CustomFieldPropertyDescriptor(f))
                                        .Cast<PropertyDescriptor>());
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            // Reflected properties come first and custom fields follow; Union drops entries that
            // PropertyDescriptor.Equals considers equal.
            return new PropertyDescriptorCollection(
                (base.GetProperties().Cast<PropertyDescriptor>()
                        .Union(customFields)).ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The filter attributes apply only to the reflected part, so every custom field is
            // returned whatever filter is asked for.
            return new PropertyDescriptorCollection(
                (base.GetProperties(attributes).Cast<PropertyDescriptor>()
                        .Union(customFields)).ToArray());
        }
    }

    // Backend
    class CustomFieldPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The property's value lives in the ExtendableObject indexer under CustomField.Name.
        /// </summary>
        public CustomField CustomField { get; private set; }

        /// <summary>
        /// Uses CustomField.Attributes, so a display name set on the field becomes this property's
        /// DisplayNameLocalized attribute.
        /// </summary>
        public CustomFieldPropertyDescriptor(CustomField customField):base(customField.Name, customField.Attributes)
        {
            this.CustomField = customField;
        }

        /// <summary>
        /// Lets the caller supply attributes in place of those stored on the CustomField.
        /// </summary>
        public CustomFieldPropertyDescriptor(CustomField customField, Attribute[] fieldAttributes) :
            base(customField.Name, fieldAttributes)
        {
            CustomField = customField;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(ExtendableObject);
            }
        }

        public override object GetValue(object component)
        {
            if (component == null)
                return null;

            ExtendableObject custom = (ExtendableObject)component;

            // A null value is replaced on first read by the type's default and stored back. For an
            // int field, reading writes 0 into the object; reference-type fields stay null.
            if (custom[this.CustomField.Name] == null)
            {
                custom[this.CustomField.Name] = this.CustomField.DataType.IsValueType ? Activator.CreateInstance(this.CustomField.DataType) : null;
            }

            return custom[this.CustomField.Name];
        }

        public override bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this.CustomField.DataType;
            }
        }

        public override void ResetValue(object component)
        {
            ExtendableObject custom = (ExtendableObject)component;
            // Clears to null; the next GetValue turns that into the default for value types.
            custom[this.CustomField.Name] = null;
        }

        public override void SetValue(object component, object value)
        {
            ExtendableObject custom = (ExtendableObject)component;
            // The value is stored as given, with no check against PropertyType.
            custom[this.CustomField.Name] = value;
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Returning false tells designer serialization never to persist these values.
            return false;
        }
    }

    /// <summary>
    /// Placed on a class that has no extra-field tables under its own name, so that the class uses
    /// the tables registered for EquivalentType. Both lookups read it with inherit set to true, so
    /// subclasses pick it up too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExtendableObjectEquivalentAttribute : Attribute
    {
        private Type _t;
        public ExtendableObjectEquivalentAttribute(Type t)
        {
            this._t = t;
        }

        public Type EquivalentType { get { return _t; } }
    }
}
