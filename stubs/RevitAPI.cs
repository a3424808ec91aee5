// Stand-in for Revit's API: a plain in-memory model with only the members EduceFamily calls. It is not Revit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }
}

namespace Autodesk.Revit.DB
{
    public class Document
    {
        internal List<Element> Elements = new List<Element>();
        internal bool InTransaction;
        public static int OpenFamilies;
        private string text;

        public Document(string title) { Title = title; }
        public string Title { get; }
        public Element GetElement(Reference reference) { return reference.Element; }

        public Document EditFamily(Family family)
        {
            if (InTransaction) throw new InvalidOperationException("A transaction is open.");
            string guids = string.Join("\n", family.GetEntitySchemaGuids());
            OpenFamilies++;
            return new Document(family.Name) { text = family.Name + "\n" + family.FamilyCategory.Name + "\n" + guids };
        }

        public void SaveAs(string filepath)
        {
            if (File.Exists(filepath)) throw new InvalidOperationException("File exists: " + filepath);
            File.WriteAllText(filepath, text);
        }

        public void Close(bool saveModified) { OpenFamilies--; }
    }

    public class Element
    {
        internal Document Document;
        private Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        protected Element(Document document, string name)
        {
            Document = document;
            Name = name;
            document.Elements.Add(this);
        }

        public string Name { get; }
        public IList<Guid> GetEntitySchemaGuids() { return entities.Keys.ToList(); }
        public Entity GetEntity(Schema schema) { return entities[schema.GUID]; }
        public void SetEntity(Entity entity) { InTransaction(); entities[entity.Schema.GUID] = entity; }
        public bool DeleteEntity(Schema schema) { InTransaction(); return entities.Remove(schema.GUID); }

        private void InTransaction()
        {
            if (!Document.InTransaction) throw new InvalidOperationException("No transaction is open.");
        }
    }

    public class Category
    {
        public Category(string name) { Name = name; }
        public string Name { get; }
    }

    public class Family : Element
    {
        public Family(Document document, string name, Category category) : base(document, name) { FamilyCategory = category; }
        public Category FamilyCategory { get; }
    }

    public class FamilySymbol : Element
    {
        public FamilySymbol(Family family, string name) : base(family.Document, name) { Family = family; }
        public Family Family { get; }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance(FamilySymbol symbol) : base(symbol.Document, symbol.Name) { Symbol = symbol; }
        public FamilySymbol Symbol { get; }
    }

    public class FilteredElementCollector : List<Element>
    {
        public FilteredElementCollector(Document document) : base(document.Elements) { }
        public FilteredElementCollector OfClass(Type type) { RemoveAll(e => !type.IsInstanceOfType(e)); return this; }
    }

    public class Transaction
    {
        private Document document;
        public Transaction(Document document, string name) { this.document = document; }
        public void Start() { document.InTransaction = true; }
        public void Commit() { document.InTransaction = false; }
    }

    public class Reference
    {
        internal Element Element;
        public Reference(Element element) { Element = element; }
    }

    public class ElementSet { }

    public class XYZ { }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        private Guid guid;
        public SchemaBuilder(Guid guid) { this.guid = guid; }
        public Schema Finish() { return Schema.Registered[guid] = new Schema { GUID = guid }; }
    }

    public class Schema
    {
        internal static Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        public Guid GUID { get; internal set; }
        public static Schema Lookup(Guid guid) { return Registered.TryGetValue(guid, out var schema) ? schema : null; }
    }

    public class Entity
    {
        public Entity(Schema schema) { Schema = schema; }
        public Schema Schema { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument document) { ActiveUIDocument = document; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection { Document = document }; }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
    }

    [Flags]
    public enum TaskDialogCommonButtons { Yes = 2, No = 4 }

    public enum TaskDialogResult { Yes = 6, No, Close }

    public static class TaskDialog
    {
        // A console line Yes or No is that button; anything else closes the dialog.
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
        {
            Console.WriteLine(title + ": " + mainInstruction);
            string answer = Console.ReadLine()?.Trim().ToLowerInvariant();
            return answer == "yes" ? TaskDialogResult.Yes : answer == "no" ? TaskDialogResult.No : TaskDialogResult.Close;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element = 1 }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        internal Document Document;

        // Picks the first element named on the console that the filter allows.
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            Console.WriteLine("Pick an element by name:");
            string name = Console.ReadLine();
            Element picked = Document.Elements.FirstOrDefault(e => e.Name == name && selectionFilter.AllowElement(e));
            if (picked == null) throw new OperationCanceledException("The pick was abandoned.");
            return new Reference(picked);
        }
    }
}
