/*
 * Sets a full-name attribute on a record from its first, middle and last name attributes each time
 * the plugin runs. The constructor reads the four attribute names from the step's unsecure
 * configuration XML into fields that Execute uses on every call. Execute reads the organization's
 * full-name convention and gathers the name parts from the Target. On messages other than Create,
 * it also takes any part the Target lacks from the pre-image. It then passes the parts to the
 * generator and writes the result back into the Target.
 */
using System;
using System.ServiceModel;
using System.Xml;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Query;
using FullNameGenerator;
using GeneratedCode;


namespace CRM2011PluginUtilities
{
    public sealed class GenerateFullNamePlugin : IPlugin
    {
        /// <summary>
        /// These stay empty until ParseConfiguration succeeds, so construction fails rather than
        /// leaving them unset.
        /// </summary>
        private String  firstNameAttributeName  = String.Empty;
        private String  middleNameAttributeName = String.Empty;
        private String  lastNameAttributeName   = String.Empty;
        private String  fullNameAttributeName   = String.Empty;

        public GenerateFullNamePlugin(string unsecureConfig, string secureConfig)
        {
            // Without configuration XML the plugin cannot know which attributes to read, so the
            // step is rejected when it is built.
            if (String.IsNullOrEmpty(unsecureConfig))
                throw new InvalidPluginExecutionException("Plugin step must have configuration XML");

            ParseConfiguration(unsecureConfig);
        }

        
        public void Execute(IServiceProvider serviceProvider) {

            IPluginExecutionContext  context = (IPluginExecutionContext)serviceProvider.GetService(typeof(IPluginExecutionContext));
            IOrganizationServiceFactory serviceFactory = (IOrganizationServiceFactory)serviceProvider.GetService(typeof(IOrganizationServiceFactory));
            // The service acts as the calling user, so the organization lookup runs under that
            // user's permissions.
            IOrganizationService service = serviceFactory.CreateOrganizationService(context.UserId);
            ITracingService tracer = (ITracingService)serviceProvider.GetService(typeof(ITracingService));

            try {

                // first retrieve the organization's conventioncode
                FullNameConventionCode fullnameconvention = RetrieveFullNameConventionCode(context,service,tracer);

                Entity targetEntity = (Entity)context.InputParameters["Target"];

                // we do need to know which attributes are set, as the code supports
                // partial names

                // first check the local input parameter bag
                string firstname = targetEntity.Contains(firstNameAttributeName) ? targetEntity[firstNameAttributeName] as string : null;
                // A key that is present with a null or non-string value yields null here, the same
                // as a missing key.
                string middlename = targetEntity.Contains(middleNameAttributeName) ? targetEntity[middleNameAttributeName] as string : null;
                string lastname = targetEntity.Contains(lastNameAttributeName) ? targetEntity[lastNameAttributeName] as string : null;

                // Any message other than Create, such as Update, takes the pre-image path below.
                bool isCreatingNewEntity = (String.Compare(context.MessageName, "Create", StringComparison.InvariantCultureIgnoreCase) == 0);
                if (!isCreatingNewEntity) {

                    // fill in any empty name attributes using the values of the preimage
                    // we're only using the preimage if we're updating an existing entity, otherwise
                    // it's an empty entity anyway

                    tracer.Trace("Entity already existed and is being updated. Looking for old name values in the pre-image");

                    // The step must register a pre-image under the alias "PreImage" for non-Create
                    // messages.
                    Entity preImage = context.PreEntityImages["PreImage"];
                    // A part cleared in this request is in the Target with a null value and is
                    // not refilled from the stored value.
                    if (!targetEntity.Contains(firstNameAttributeName) && preImage.Contains(firstNameAttributeName))
                        firstname = preImage[firstNameAttributeName] as string;

                    if (!targetEntity.Contains(middleNameAttributeName) && preImage.Contains(middleNameAttributeName))
                        middlename = preImage[middleNameAttributeName] as string;

                    if (!targetEntity.Contains(lastNameAttributeName) && preImage.Contains(lastNameAttributeName))
                        lastname = preImage[lastNameAttributeName] as string;

                }

                // now generate the full name
                tracer.Trace("Generating fullname from other name attributes");
                // For example, if an update sends only lastname "Smith" and the pre-image holds
                // firstname "Ann", the generator gets "Ann", the stored middle name and "Smith".
                String fullname = FullNameGenerator.FullNameGenerator.GenerateFullName(fullnameconvention,
                                                                                       firstname,
                                                                                       middlename,
                                                                                       lastname);

                // The result goes into the Target rather than a separate update, so it travels
                // with this request's own data.
                targetEntity[fullNameAttributeName] = fullname;

            }
            catch(FaultException<OrganizationServiceFault> ex) {
                // Only organization service faults are wrapped; any other exception passes through
                // unchanged.
                throw new InvalidPluginExecutionException("An error occurred in the plug-in.", ex);
            }

        }


        #region Helper methods

        private FullNameConventionCode RetrieveFullNameConventionCode(IPluginExecutionContext context,
                                                                      IOrganizationService service,
                                                                      ITracingService tracer) {

            tracer.Trace("Retrieving organization fullnameconventioncode");

            // Only the convention column is requested, so this retrieve returns no other
            // organization data.
            GeneratedCode.Organization organization =                
                (GeneratedCode.Organization)service.Retrieve("organization",
                                                             context.OrganizationId,                                                                 
                                                             new ColumnSet("fullnameconventioncode"));

            // The option value's integer is cast straight to the enum, so the enum's numbers must
            // match the option set values.
            return (FullNameGenerator.FullNameConventionCode)organization.FullNameConventionCode.Value;
        }

        private void ParseConfiguration(string configuration)
        {
            XmlDocument configXML = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as referenced DTDs.
            configXML.XmlResolver = null;

            try {
                // A malformed string fails here, and the failure is rethrown as a plugin error
                // that keeps the parse error as its inner exception.
                configXML.LoadXml(configuration);
            }
            catch(Exception ex) {
                throw new InvalidPluginExecutionException("Error while parsing the step configuration XML for the plugin", ex);
            }

            // Each path is relative to the document node, so the root element must be named
            // Configuration.
            XmlNode firstnameNode = configXML.SelectSingleNode(@"./Configuration/FirstNameAttributeName");
            XmlNode middlenameNode = configXML.SelectSingleNode(@"./Configuration/MiddleNameAttributeName");
            XmlNode lastnameNode = configXML.SelectSingleNode(@"./Configuration/LastNameAttributeName");
            XmlNode fullnameNode = configXML.SelectSingleNode(@"./Configuration/FullNameAttributeName");

            // All four elements are required, but an element that is present and empty still
            // passes and gives an empty attribute name.
            if (firstnameNode == null
                 || middlenameNode == null
                 || lastnameNode == null
                 || fullnameNode == null) {
                throw new InvalidPluginExecutionException("Error in the configuration XML format");
            }

            // InnerText takes the whole text content of the element, so whitespace around a name
            // is kept as part of it.
            firstNameAttributeName = firstnameNode.InnerText;
            middleNameAttributeName = middlenameNode.InnerText;
            lastNameAttributeName = lastnameNode.InnerText;
            fullNameAttributeName = fullnameNode.InnerText;

        }

        #endregion

    }
}
