/*
 * Runs the rebar grid export as a command object: the constructor keeps the two AutoCAD wrappers,
 * and each Execute builds a new ExcelExport from them and calls XlsOut with the rebar grid export
 * type.
 */
using System;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
  /// <summary>
  /// Exports the drawing's rebar grid list into an Excel workbook (FERRXLSOUTREBARGRID).
  /// </summary>
  internal class RebarGridExportCommand : ICommand
  {
    private readonly IApplicationWrapper application;
    private readonly IHostApplicationServicesWrapper hostApplicationServices;

    public RebarGridExportCommand(IApplicationWrapper application, IHostApplicationServicesWrapper hostApplicationServices)
    {
      this.application = application ?? throw new ArgumentNullException(nameof(application));
      this.hostApplicationServices = hostApplicationServices ?? throw new ArgumentNullException(nameof(hostApplicationServices));
    }

    public void Execute()
    {
      // Each run gets its own exporter object.
      new ExcelExport(application, hostApplicationServices).XlsOut(ExportType.RebarGrid);
    }
  }
}
