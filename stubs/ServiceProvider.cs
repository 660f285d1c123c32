// Stand-in for the CRM server's part: the service provider passed to a plug-in's Execute, whose
// tracing service writes to the console.
using System;
using Microsoft.Xrm.Sdk;

namespace CrmHost
{
    public class ServiceProvider : IServiceProvider, ITracingService
    {
        private readonly IPluginExecutionContext context;
        private readonly IOrganizationServiceFactory factory;

        public ServiceProvider(IPluginExecutionContext context, IOrganizationServiceFactory factory)
        {
            this.context = context;
            this.factory = factory;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IPluginExecutionContext))
                return context;
            if (serviceType == typeof(IOrganizationServiceFactory))
                return factory;
            return serviceType == typeof(ITracingService) ? this : null;
        }

        public void Trace(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }
}
