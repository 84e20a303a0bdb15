using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Vellara.ExcelServices;
using Xunit;

namespace Vellara.Tests.Infrastructure
{
	// The Excel exports write through ExcelManager into the shipped templates (on the Excel stand-in here).
	public class ExcelManagerTests
	{
		private static string Template(string name) =>
			Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(ExcelManager).Assembly.Location), "..", "..", "Resources", "ExcelTemplates", name));

		[Fact]
		public void CellsWrittenIntoATemplateAreSavedAndReadBack()
		{
			string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-bord.xls");
			try
			{
				using (var em = new ExcelManager())
				{
					em.ShowExcel();
					object workbook = em.OpenOrActivateWorkbook(Template("Vellara-Template_fr-BE.xls"));
					Assert.Same(workbook, em.OpenOrActivateWorkbook(Template("Vellara-Template_fr-BE.xls")));
					LateBinding.InvokeMethod(workbook, "SaveAs", output);
					object sheets = LateBinding.GetPropertyValue(workbook, "Worksheets");
					em.SetCell(LateBinding.GetIndexedPropertyValue(sheets, "Item", "GARDE"), "CHAN", "Chantier 12");
					object bord = LateBinding.GetIndexedPropertyValue(sheets, "Item", "BORD");
					em.SetCell(bord, 10, 2, "01", true);
					em.SetCell(bord, 10, 4, 6);
					em.SetCell(bord, 10, 6, 2.5, "0.00", false);
					LateBinding.InvokeMethod(workbook, "Save");
				}

				using (var em = new ExcelManager())
				{
					object sheets = LateBinding.GetPropertyValue(em.OpenOrActivateWorkbook(output), "Worksheets");
					object garde = LateBinding.GetIndexedPropertyValue(sheets, "Item", "GARDE");
					Assert.Equal("Chantier 12", LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(garde, "Range", "CHAN"), "Value"));
					object bord = LateBinding.GetIndexedPropertyValue(sheets, "Item", "BORD");
					Assert.Equal("01", ExcelManager.GetCellValue(bord, 10, 2));
					Assert.Equal(6.0, ExcelManager.GetCellValue(bord, 10, 4));
					Assert.Equal("2.50", LateBinding.GetPropertyValue(LateBinding.GetIndexedPropertyValue(bord, "Cells", 10, 6), "Text").ToString().Replace(',', '.'));
					// The summary reads the diameters of RECAP as numbers.
					Assert.Equal(5.0, (double)ExcelManager.GetCellValue(LateBinding.GetIndexedPropertyValue(sheets, "Item", "RECAP"), 7, 2));
				}
			}
			finally
			{
				File.Delete(output);
			}
		}

		// The renderers turn these errors into user errors or skip optional names (LateBinding's filters).
		[Fact]
		public void AMissingNameOrSheetFailsWithExcelsErrorCodes()
		{
			using (var em = new ExcelManager())
			{
				object sheets = LateBinding.GetPropertyValue(em.OpenOrActivateWorkbook(Template("Vellara-RebarGrid-Template_fr-BE.xls")), "Worksheets");
				object garde = LateBinding.GetIndexedPropertyValue(sheets, "Item", "GARDE");

				var name = Assert.Throws<ApplicationException>(() => LateBinding.GetIndexedPropertyValue(garde, "Range", "DESIGNATION"));
				Assert.Equal(-2146827284, ((COMException)((TargetInvocationException)name.InnerException).InnerException).ErrorCode);
				var sheet = Assert.Throws<ApplicationException>(() => LateBinding.GetIndexedPropertyValue(sheets, "Item", "BORD"));
				Assert.Equal(unchecked((int)0x8002000B), ((COMException)sheet.InnerException.InnerException).ErrorCode);
			}
		}
	}
}
