using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using EduceFamily;
using Xunit;
using ZH.Revit.Plugin.Common.RevitDataPackage;

public class ExternalCommandTests
{
    private readonly Document doc = new Document("Tower");
    private readonly Family door, window;
    private readonly string desktop = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    private readonly string log = Path.Combine(Path.GetTempPath(), "ZH.log");

    public ExternalCommandTests()
    {
        door = AddFamily("Door", "Doors");
        window = AddFamily("Window", "Windows");
        Directory.CreateDirectory(desktop);
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
        File.AppendAllText(log, "");
    }

    private Family AddFamily(string name, string category)
    {
        var family = new Family(doc, name, new Category(category));
        new FamilyInstance(new FamilySymbol(family, name + " 900"));
        var transaction = new Transaction(doc, "set up");
        transaction.Start();
        family.SetEntity(new Entity(new SchemaBuilder(Guid.NewGuid()).Finish()));
        transaction.Commit();
        return family;
    }

    // Answers the console and the folder dialog; returns what was logged.
    private string Run(string answers)
    {
        string logged = File.ReadAllText(log);
        Console.SetIn(new StringReader(answers));
        var timer = new Timer { Interval = 100, Enabled = true };
        timer.Tick += (s, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault();
            if (dialog == null) return;
            timer.Stop();
            var tree = dialog.Controls.OfType<TreeView>().First();
            tree.SelectedNode = tree.Nodes[0];
            dialog.AcceptButton.PerformClick();
        };
        string message = null;
        var data = new RevitProfessionalWorkData(new ExternalCommandData(new UIApplication(new UIDocument(doc))));
        Assert.Equal(Result.Succeeded, new ExternalCommand().ZHExecute(data, ref message));
        timer.Dispose();
        return File.ReadAllText(log).Substring(logged.Length);
    }

    [Fact]
    public void SingleExportSavesThePickedFamilyWithoutItsEntities()
    {
        Guid schema = door.GetEntitySchemaGuids()[0];
        Assert.Equal("", Run("No\nDoor 900\n"));
        string saved = File.ReadAllText(Path.Combine(desktop, "Door.rfa"));
        Assert.DoesNotContain(schema.ToString(), saved);
        Assert.Empty(door.GetEntitySchemaGuids());
        Assert.Single(window.GetEntitySchemaGuids());
        Assert.Contains("File exists", Run("No\nDoor 900\n"));
        Assert.Equal(0, Document.OpenFamilies);
    }

    [Fact]
    public void PickingAFamilyOrClosingTheDialogExportsNothing()
    {
        Assert.Contains("OperationCanceledException", Run("No\nDoor\n"));
        Assert.Equal("", Run("\n"));
        Assert.Empty(Directory.GetFileSystemEntries(desktop));
        Assert.Single(door.GetEntitySchemaGuids());
    }

    [Fact]
    public void BatchExportStripsEveryFamilyBeforeSaving()
    {
        // Under Mono SaveFamily stops at the WPF progress window, and that is logged.
        Assert.Contains("PresentationFramework", Run("Yes\n"));
        Assert.True(Directory.Exists(Path.Combine(desktop, "Tower项目【族】")));
        Assert.Empty(door.GetEntitySchemaGuids());
        Assert.Empty(window.GetEntitySchemaGuids());
    }

    [Fact]
    public void TheLicenceServerRefusesTheCommandThatTheManifestNames()
    {
        Console.SetIn(new StringReader("Yes\n"));
        string message = null;
        Assert.Equal(Result.Failed, Program.Run(doc, ref message));
        Assert.Equal("The licence server did not authorize EduceFamily.ExternalCommand", message);
    }
}
