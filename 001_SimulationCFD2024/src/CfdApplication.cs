/*
 * Adds a Revit ribbon panel at startup and places two buttons on it through the CreateButton
 * helpers; shutdown does no work.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SimulationCFD_2024
{
    [Journaling(JournalingMode.NoCommandData)]
    public partial class CfdApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            RibbonPanel ribbonPanel = application.CreateRibbonPanel("Autodesk CFD 2024");

            // Both buttons go on the panel created just above, in this call order.
            CreateButton_ActiveModel_GAT(ribbonPanel);
            CreateButton_ActiveModel(ribbonPanel);

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
