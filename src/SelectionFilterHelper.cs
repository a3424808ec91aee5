using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System;
using System.IO;

namespace ZH.Revit.Plugin.Common.Filters
{
    public static class SelectionFilterHelper
    {
        // A null predicate allows all.
        public static ISelectionFilter CreateSelectionFilter(Document doc, Func<Element, bool> allowElement, Func<Reference, XYZ, bool> allowReference)
        {
            return new Filter { allowElement = allowElement, allowReference = allowReference };
        }

        private class Filter : ISelectionFilter
        {
            public Func<Element, bool> allowElement;
            public Func<Reference, XYZ, bool> allowReference;

            public bool AllowElement(Element elem) => allowElement == null || allowElement(elem);
            public bool AllowReference(Reference reference, XYZ position) => allowReference == null || allowReference(reference, position);
        }
    }
}

namespace ZH.Common.Utils.Log
{
    public static class LogUtil
    {
        public static void UploadLog(Exception ex)
        {
            File.AppendAllText(Path.Combine(Path.GetTempPath(), "ZH.log"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
