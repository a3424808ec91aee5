// Plays Revit's part: opens a stand-in project, loads the command that the .addin manifest names and runs it.
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

public static class Program
{
    public static Result Run(Document document, ref string message)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        XElement addIn = XDocument.Load(Path.Combine(folder, "EduceFamily.addin")).Root.Element("AddIn");
        Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, addIn.Element("Assembly").Value));
        var command = (IExternalCommand)assembly.CreateInstance(addIn.Element("FullClassName").Value);
        return command.Execute(new ExternalCommandData(new UIApplication(new UIDocument(document))), ref message, new ElementSet());
    }

    public static void Main(string[] args)
    {
        string message = null;
        Console.WriteLine(Run(new Document(args[0]), ref message) + ": " + message);
    }
}
