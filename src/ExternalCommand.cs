/*
 * Exports loadable families from the active Revit project to .rfa files, either every family in
 * the project or the family of one picked instance. Before export, the extensible storage entities
 * on each family are deleted inside a project transaction. That transaction is committed before
 * any family is opened for editing. Batch export then hands the list to SaveFamily, which saves
 * each family into a folder per category and reports counts when done.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using ZH.Common.Utils.Log;
using ZH.Common.WPF.Loadins;
using ZH.Revit.Plugin.Author;
using ZH.Revit.Plugin.Common.Filters;
using ZH.Revit.Plugin.Common.RevitDataPackage;
using ZH.Revit.Plugin.Common.Utils;
using ZH.Revit.Plugin.Common.ZHRevit;


namespace EduceFamily
{
    [Transaction(TransactionMode.Manual)]
    [Authorize]
    public class ExternalCommand : ZHExternalCommand
    {
        /// <summary>
        /// Any exception, including the one thrown when the user cancels the pick, is caught and
        /// logged, and the command still returns Succeeded.
        /// </summary>
        public override Result ZHExecute(RevitProfessionalWorkData data, ref string message)
        {
            try
            {
                var doc = data.CommandData.Application.ActiveUIDocument.Document;
                // Yes runs the batch export of all families and No runs the single-instance
                // export.
                TaskDialogResult result = TaskDialog.Show("提示", "【是】批量导出项目族\n【否】选择需要导出的构件", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
                if (result == TaskDialogResult.Yes)
                {
                    System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                    folderBrowserDialog1.Description = "请选择导出族保存的路径(会创建一个文件夹)";
                    if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string folderPath = folderBrowserDialog1.SelectedPath;
                        // Batch output goes into a new subfolder named from the project title, not
                        // straight into the chosen folder.
                        folderPath = Path.Combine(folderPath, doc.Title + "项目【族】");
                        if (!Directory.Exists(folderPath))
                        {
                            Directory.CreateDirectory(folderPath);
                        }
                        // The collector returns every Family element in the project, so families
                        // whose export fails later still had their entities removed here.
                        List<Family> families = new FilteredElementCollector(doc).OfClass(typeof(Family)).Cast<Family>().ToList();
                        Transaction transaction = new Transaction(doc, "导出项目族-单个导出");
                        // One transaction wraps the entity deletion for all families, and it must
                        // be committed before EditFamily is called in SaveFamily, because Revit
                        // refuses EditFamily while the project document is modifiable.
                        transaction.Start();
                        foreach (var item in families)
                        {
                            var guids = item.GetEntitySchemaGuids();
                            if (guids.Count > 0)
                            {

                                foreach (var guid in guids)
                                {
                                    // A failure on one schema, such as a lookup that returns null,
                                    // is swallowed so the remaining schemas and families are still
                                    // processed.
                                    try
                                    {
                                        Schema schema = Schema.Lookup(guid);
                                        Entity entity = item.GetEntity(schema);
                                        item.DeleteEntity(entity.Schema);
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                        }
                        transaction.Commit();
                        SaveFamily(families, doc, folderPath);
                    }


                }
                else if (result == TaskDialogResult.No)
                {
                    //// 选择模型构件
                    Reference selectModel = data.UIDoc.Selection.PickObject(
                    ObjectType.Element,
                    SelectionFilterHelper.CreateSelectionFilter(
                    doc,
                    p => p is FamilyInstance,
                    null));

                    System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                    folderBrowserDialog1.Description = "请选择导出族保存的路径(会创建一个文件夹)";
                    if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Unlike the batch path, the single family is saved directly into the
                        // chosen folder with no subfolder created.
                        string folderPath = folderBrowserDialog1.SelectedPath;

                        // 获得模型构件的族
                        Family family = (data.Doc.GetElement(selectModel) as FamilyInstance).Symbol.Family;



                        var guids = family.GetEntitySchemaGuids();
                        // A transaction is opened only when the family has entities to remove,
                        // leaving the project untouched otherwise.
                        if (guids.Count > 0)
                        {
                            Transaction transaction = new Transaction(doc, "导出项目族-单个导出");
                            transaction.Start();
                            foreach (var guid in guids)
                            {
                                try
                                {
                                    Schema schema = Schema.Lookup(guid);
                                    Entity entity = family.GetEntity(schema);
                                    family.DeleteEntity(entity.Schema);
                                }
                                catch
                                {

                                }

                            }
                            transaction.Commit();
                        }

                        var familyDoc = doc.EditFamily(family);
                        // The finally block closes the family document without saving even when
                        // SaveAs throws, so the exception reaches the outer catch with no family
                        // document left open.
                        try
                        {
                            familyDoc.SaveAs(Path.Combine(folderPath, family.Name + ".rfa"));
                        }
                        finally
                        {
                            familyDoc.Close(false);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LogUtil.UploadLog(ex);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Saves each family under a category-named subfolder of foldPath, counting successes and
        /// failures and collecting failed names for the final message.
        /// </summary>
        public void SaveFamily(List<Family> families, Document doc, string foldPath)
        {
            int total = families.Count;
            int successfulCount = 0;
            int failCount = 0;
            string failText = "";
            //设置起始值【总族文件数】
            ProgressBarWPF myProgressBar1 = new ProgressBarWPF(total);
            myProgressBar1.DataContext = this;
            myProgressBar1.Show(); //打开进度条
            // Closing the progress window calls StopServer, but the export loop itself has no
            // check for that closing.
            myProgressBar1.Closed += ((o, e) =>
            {
                StopServer();
            });
            for (int i = 0; i < total; i++)
            {
                Document familyDoc = null;
                try
                {
                    // FamilyCategory.Name becomes the folder name, so families of the same
                    // category share one folder.
                    string foldPathCat = Path.Combine(foldPath, families[i].FamilyCategory.Name);
                    if (!Directory.Exists(foldPathCat))
                    {
                        Directory.CreateDirectory(foldPathCat);
                    }
                    familyDoc = doc.EditFamily(families[i]);
                    familyDoc.SaveAs(Path.Combine(foldPathCat, families[i].Name + ".rfa"));
                    // Close(false) discards the family document after saving so no editing
                    // documents stay open across iterations.
                    familyDoc.Close(false);
                    successfulCount++;
                }
                catch
                {
                    // familyDoc is null when the failure happened before or inside EditFamily, so
                    // only an opened document is closed.
                    if (familyDoc != null)
                    {
                        familyDoc.Close(false);
                    }
                    failCount++;
                    // Each failed name is followed by a newline, so the final message lists one
                    // family per line.
                    failText = failText + families[i].Name + "\n";
                }

                // The label is one-based while the index passed is zero-based; with 10 families, i
                // = 3 shows "4/10".
                myProgressBar1.ShowDiaLogProgressBar(i, (i + 1) + "/" + total);

                //窗体置顶
                WPFUtil.WindowTopOnRevit(myProgressBar1);
            }
            // The summary is shown before the progress bar is closed, so both are visible until
            // the message is dismissed.
            System.Windows.Forms.MessageBox.Show("导出完毕,成功" + successfulCount + "个，失败" + failCount + "个,失败族名称如下：\n" + failText);
            myProgressBar1.CloseProgressBar();
        }
    }
}
