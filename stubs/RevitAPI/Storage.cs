// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// extensible storage, the schemas of data that elements keep (schemas live as long as the process).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>The layout of data kept on elements: named fields of simple types.</summary>
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> schemas = new Dictionary<Guid, Schema>();

        internal Schema(Guid guid, string name, Dictionary<string, Type> fields)
        {
            GUID = guid;
            SchemaName = name;
            Fields = fields;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }
        internal Dictionary<string, Type> Fields { get; }

        /// <summary>The schema made with this GUID, or null.</summary>
        public static Schema Lookup(Guid guid) => schemas.TryGetValue(guid, out Schema schema) ? schema : null;

        internal static Schema Register(Schema schema) => schemas[schema.GUID] = schema;
    }

    /// <summary>Makes a schema.</summary>
    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly Dictionary<string, Type> fields = new Dictionary<string, Type>();
        private string name = "";

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            name = schemaName;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            fields.Add(fieldName, fieldType);
            return new FieldBuilder();
        }

        public Schema Finish() => Schema.Register(new Schema(guid, name, new Dictionary<string, Type>(fields)));
    }

    /// <summary>Returned by AddSimpleField (nothing more is set on fields here).</summary>
    public class FieldBuilder
    {
        internal FieldBuilder()
        {
        }
    }

    /// <summary>The data of one schema, kept on an element with Element.SetEntity.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>An invalid entity (of no schema).</summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema;
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        /// <summary>The field's value; the default of its type when never set.</summary>
        public FieldType Get<FieldType>(string fieldName)
        {
            CheckField(fieldName, typeof(FieldType));
            return values.TryGetValue(fieldName, out object value) ? (FieldType)value : default(FieldType);
        }

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            CheckField(fieldName, typeof(FieldType));
            values[fieldName] = value;
        }

        private void CheckField(string fieldName, Type type)
        {
            if (Schema == null)
                throw new Exceptions.InvalidOperationException("The entity is not valid.");
            if (!Schema.Fields.TryGetValue(fieldName, out Type fieldType) || fieldType != type)
                throw new Exceptions.ArgumentException("The schema has no field " + fieldName + " of type " + type.Name + ".");
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (KeyValuePair<string, object> value in values)
                copy.values[value.Key] = value.Value;
            return copy;
        }
    }
}
