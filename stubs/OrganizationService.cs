// Stand-in for the CRM server's part: an in-memory organization service and its factory.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;
using Microsoft.Xrm.Sdk.Query;

namespace CrmHost
{
    public class OrganizationService : IOrganizationService, IOrganizationServiceFactory
    {
        private readonly List<Entity> records = new List<Entity>();

        public IOrganizationService CreateOrganizationService(Guid? userId)
        {
            return this;
        }

        public Guid Create(Entity entity)
        {
            Entity record = new Entity(entity.LogicalName, Guid.NewGuid());
            record.Attributes.AddRange(entity.Attributes);
            records.Add(record);
            return record.Id;
        }

        /// <summary>
        /// Returns the asked columns as an instance of the early-bound class for the entity, when
        /// a loaded ProxyTypesAssembly holds one, as the server does.
        /// </summary>
        public Entity Retrieve(string entityName, Guid id, ColumnSet columnSet)
        {
            Entity record = records.Find(r => r.LogicalName == entityName && r.Id == id);
            if (record == null)
                throw new FaultException<OrganizationServiceFault>(new OrganizationServiceFault(), "No " + entityName + " with id " + id);

            Entity result = new Entity(entityName);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // The SDK's own assembly is marked too, but holds no entity classes, and not all
                // of its types load on this runtime.
                if (assembly == typeof(Entity).Assembly || !assembly.IsDefined(typeof(ProxyTypesAssemblyAttribute)))
                    continue;
                foreach (Type type in assembly.GetTypes())
                {
                    EntityLogicalNameAttribute name = type.GetCustomAttribute<EntityLogicalNameAttribute>();
                    if (name != null && name.LogicalName == entityName)
                        result = (Entity)Activator.CreateInstance(type);
                }
            }
            result.Id = id;
            foreach (string column in columnSet.Columns)
            {
                if (record.Contains(column))
                    result[column] = record[column];
            }
            return result;
        }

        public void Update(Entity entity) => throw new NotSupportedException();
        public void Delete(string entityName, Guid id) => throw new NotSupportedException();
        public OrganizationResponse Execute(OrganizationRequest request) => throw new NotSupportedException();
        public void Associate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) => throw new NotSupportedException();
        public void Disassociate(string entityName, Guid entityId, Relationship relationship, EntityReferenceCollection relatedEntities) => throw new NotSupportedException();
        public EntityCollection RetrieveMultiple(QueryBase query) => throw new NotSupportedException();
    }
}
