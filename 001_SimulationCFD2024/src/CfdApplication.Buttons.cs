using System.Reflection;
using Autodesk.Revit.UI;

namespace SimulationCFD_2024
{
    public partial class CfdApplication
    {
        // The commands the buttons run are loaded by the host from this add-in's own assembly.
        private static readonly string AssemblyPath = Assembly.GetExecutingAssembly().Location;

        private void CreateButton_ActiveModel_GAT(RibbonPanel ribbonPanel)
        {
            ribbonPanel.AddItem(new PushButtonData("ActiveModel_GAT", "Active Model GAT", AssemblyPath, "SimulationCFD_2024.ActiveModel_GAT"));
        }

        private void CreateButton_ActiveModel(RibbonPanel ribbonPanel)
        {
            ribbonPanel.AddItem(new PushButtonData("ActiveModel", "Active Model", AssemblyPath, "SimulationCFD_2024.ActiveModel"));
        }
    }
}
