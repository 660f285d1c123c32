using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Client;

[assembly: Microsoft.Xrm.Sdk.Client.ProxyTypesAssemblyAttribute()]

namespace GeneratedCode
{
    /// <summary>
    /// Early-bound organization entity, with the one attribute the plug-in reads.
    /// </summary>
    [EntityLogicalName("organization")]
    public partial class Organization : Entity
    {
        public Organization() : base("organization")
        {
        }

        [AttributeLogicalName("fullnameconventioncode")]
        public OptionSetValue FullNameConventionCode
        {
            get { return GetAttributeValue<OptionSetValue>("fullnameconventioncode"); }
        }
    }
}
