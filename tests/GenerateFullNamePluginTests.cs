/*
 * Runs the plug-in end to end against an in-memory organization service, using the configuration
 * in contact.xml. Run builds the context and returns the fullname the plug-in wrote into Target.
 * The tests cover Create, merging an Update with its pre-image, and configuration and organization
 * failures.
 */
using System;
using System.IO;
using CrmHost;
using CRM2011PluginUtilities;
using Microsoft.Xrm.Sdk;
using Xunit;

/// <summary>
/// Runs the plug-in in the stand-in server as the example does, with the example's configuration.
/// </summary>
public class GenerateFullNamePluginTests
{
    private static string Run(int? convention, string message, Entity target, Entity preImage)
    {
        OrganizationService service = new OrganizationService();
        RemoteExecutionContext context = new RemoteExecutionContext { MessageName = message, OrganizationId = Guid.NewGuid() };
        // With no convention, the context keeps a random id that the service does not hold, so the
        // organization lookup fails.
        if (convention != null)
            context.OrganizationId = service.Create(new Entity("organization") { ["fullnameconventioncode"] = new OptionSetValue(convention.Value) });
        context.InputParameters["Target"] = target;
        // Unlike the example program, the pre-image is set even for Create; on Create the tests
        // pass null here.
        context.PreEntityImages["PreImage"] = preImage;
        new GenerateFullNamePlugin(File.ReadAllText("contact.xml"), null).Execute(new ServiceProvider(context, service));
        return target["fullname"] as string;
    }

    private static Entity JohnQuincyAdams()
    {
        return new Entity("contact") { ["firstname"] = "John", ["middlename"] = "Quincy", ["lastname"] = "Adams" };
    }

    [Fact]
    public void CreateBuildsTheFullNameInTheOrganizationsOrder()
    {
        Assert.Equal("John Q. Adams", Run(3, "Create", JohnQuincyAdams(), null));
    }

    [Fact]
    public void UpdateTakesThePartsNotInTheTargetFromThePreImage()
    {
        // Only lastname is in Target, so first and middle names come from the pre-image and give
        // "John Quincy Smith".
        Assert.Equal("John Quincy Smith", Run(5, "Update", new Entity("contact") { ["lastname"] = "Smith" }, JohnQuincyAdams()));
    }

    [Fact]
    public void UpdateLeavesOutAPartClearedInTheTarget()
    {
        // A middlename present in Target as null overrides "Quincy" in the pre-image, so it drops
        // out.
        Assert.Equal("John Adams", Run(5, "Update", new Entity("contact") { ["middlename"] = null }, JohnQuincyAdams()));
    }

    [Theory]
    [InlineData("", "Plugin step must have configuration XML")]
    [InlineData("<Configuration>", "Error while parsing the step configuration XML for the plugin")]
    [InlineData("<Configuration><FirstNameAttributeName/></Configuration>", "Error in the configuration XML format")]
    public void ConfigurationErrorsFailAtConstruction(string configuration, string message)
    {
        // These errors are thrown by the constructor, before Execute is ever reached.
        Assert.Equal(message, Assert.Throws<InvalidPluginExecutionException>(() => new GenerateFullNamePlugin(configuration, null)).Message);
    }

    [Fact]
    public void AnOrganizationTheServiceDoesNotHoldFailsAsAPluginError()
    {
        // The failed lookup reaches the caller as a plug-in error, not as the service's fault.
        Assert.Throws<InvalidPluginExecutionException>(() => Run(null, "Create", JohnQuincyAdams(), null));
    }
}
