// Plays the CAD host's part for an add-in manifest: loads the assembly it names, creates the
// application class, starts it, lists the panels and buttons it added, then shuts it down.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.UI;

class Program
{
    static int Main(string[] args)
    {
        string manifest = Path.GetFullPath(args[0]);
        XElement addIn = XDocument.Load(manifest).Root.Element("AddIn");
        string assemblyPath = Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly"));
        string className = (string)addIn.Element("FullClassName");
        Type type = Assembly.LoadFrom(assemblyPath).GetType(className);
        if (type == null)
        {
            Console.Error.WriteLine("Add-in '{0}': class {1} is not in {2}.", (string)addIn.Element("Name"), className, assemblyPath);
            return 1;
        }
        var application = (IExternalApplication)Activator.CreateInstance(type);
        var host = new UIControlledApplication();
        Console.WriteLine("OnStartup: {0}", application.OnStartup(host));
        foreach (RibbonPanel panel in host.Panels)
        {
            Console.WriteLine("Panel: {0}", panel.Name);
            foreach (PushButtonData button in panel.Items)
            {
                Console.WriteLine("  {0} | {1} | {2} | {3}", button.Name, button.Text, button.AssemblyName, button.ClassName);
            }
        }
        Console.WriteLine("OnShutdown: {0}", application.OnShutdown(host));
        return 0;
    }
}
