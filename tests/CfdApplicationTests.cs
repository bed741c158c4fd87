/*
 * These tests check the CfdApplication add-in through IExternalApplication. Startup must succeed
 * and add exactly one panel whose two buttons, the GAT one first, load from the add-in's own
 * assembly. Shutdown must succeed after a startup.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SimulationCFD_2024;
using Xunit;

namespace Tests
{
    public class CfdApplicationTests
    {
        [Fact]
        public void OnStartupAddsOnePanelWithTheGatButtonFirst()
        {
            IExternalApplication application = new CfdApplication();
            var host = new UIControlledApplication();

            Assert.Equal(Result.Succeeded, application.OnStartup(host));

            RibbonPanel panel = Assert.Single(host.Panels);
            Assert.Equal("Autodesk CFD 2024", panel.Name);
            Assert.Equal(new[] { "ActiveModel_GAT", "ActiveModel" }, panel.Items.Select(button => button.Name));
            // Every button's assembly path must be the location of the assembly that holds
            // CfdApplication.
            Assert.All(panel.Items, button => Assert.Equal(typeof(CfdApplication).Assembly.Location, button.AssemblyName));
        }

        [Fact]
        public void OnShutdownSucceedsAfterStartup()
        {
            IExternalApplication application = new CfdApplication();
            var host = new UIControlledApplication();
            // The startup result is not checked here; the first test covers it.
            application.OnStartup(host);

            Assert.Equal(Result.Succeeded, application.OnShutdown(host));
        }
    }
}
