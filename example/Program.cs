/*
 * Runs the full-name plug-in once from the command line and prints what it produced. It stores an
 * organization record holding the name-order code in an in-memory service, then builds an
 * execution context whose Target and pre-image come from the command-line arguments. It hands both
 * to the plug-in through a service provider. A plug-in error prints its message and returns 1;
 * otherwise every Target attribute is printed and the program returns 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CrmHost;
using CRM2011PluginUtilities;
using Microsoft.Xrm.Sdk;

/// <summary>
/// Plays the CRM server for one step of the plug-in; the README gives its arguments.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        OrganizationService service = new OrganizationService();
        Entity organization = new Entity("organization");
        organization["fullnameconventioncode"] = new OptionSetValue(int.Parse(args[1]));

        RemoteExecutionContext context = new RemoteExecutionContext();
        // The context points at the record just stored, so the plug-in can read the name order
        // back through the service.
        context.OrganizationId = service.Create(organization);
        context.MessageName = args[2];
        Entity target = new Entity("contact");
        Entity preImage = new Entity("contact");
        for (int i = 3; i < args.Length; i++)
        {
            bool pre = args[i].StartsWith("pre:");
            // The split keeps at most two pieces, so a value may itself contain '=';
            // "pre:lastname=Adams" sets lastname on the pre-image, and "middlename=" sets Target's
            // middlename to null.
            string[] pair = args[i].Substring(pre ? 4 : 0).Split(new[] { '=' }, 2);
            (pre ? preImage : target)[pair[0]] = pair[1] == "" ? null : pair[1];
        }
        context.InputParameters["Target"] = target;
        // A Create message gets no pre-image, since the record does not exist yet.
        if (!String.Equals(args[2], "Create", StringComparison.InvariantCultureIgnoreCase))
            context.PreEntityImages["PreImage"] = preImage;

        try
        {
            GenerateFullNamePlugin plugin = new GenerateFullNamePlugin(File.ReadAllText(args[0]), null);
            plugin.Execute(new ServiceProvider(context, service));
        }
        catch (InvalidPluginExecutionException ex)
        {
            Console.WriteLine(ex.Message);
            return 1;
        }
        // Target is printed after Execute, so any attribute the plug-in wrote into it appears
        // here.
        foreach (KeyValuePair<string, object> attribute in target.Attributes)
            Console.WriteLine(attribute.Key + " = " + attribute.Value);
        return 0;
    }
}
