using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace WelraDex
{
    /// <summary>
    /// The WelraDex flags (StorageParameters) kept in the extensible storage of a document's site.
    /// </summary>
    public class StorageEntity
    {
        private static readonly Guid SCHEMA_GUID = new Guid("a02fe630-f60d-41f3-9429-42abb92986d1");
        private const string SCHEMA_NAME = "WelraDexStorage";

        private readonly Element element;
        private readonly Schema schema;
        private Entity entity;

        private StorageEntity(Element element)
        {
            this.element = element;
            schema = Schema.Lookup(SCHEMA_GUID) ?? CreateSchema();
            entity = element.GetEntity(schema);
        }

        /// <summary>
        /// The WelraDex storage of a site.
        /// </summary>
        public static StorageEntity GetStorageEntity(SiteLocation site)
        {
            return new StorageEntity(site);
        }

        /// <summary>
        /// The value of a flag; false when the site holds none yet.
        /// </summary>
        public bool GetBool(string name)
        {
            if (!entity.IsValid()) return false;
            return entity.Get<bool>(name);
        }

        /// <summary>
        /// Keeps the value of a flag on the site. Call it inside a transaction.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            if (!entity.IsValid()) entity = new Entity(schema);
            entity.Set<bool>(name, value);
            element.SetEntity(entity);
        }

        private static Schema CreateSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(SCHEMA_GUID);
            builder.SetSchemaName(SCHEMA_NAME);
            builder.AddSimpleField(StorageParameters.IsGeoLocated, typeof(bool));
            return builder.Finish();
        }
    }
}
