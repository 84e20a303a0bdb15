/*
 * Runs the edit of a rebar grid group as a command object: the constructor keeps the two AutoCAD
 * wrappers it is given, and Execute passes them unchanged to RebarGridGroup.Edit.
 */
using System;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
  /// <summary>
  /// Edits a rebar grid group picked by the user (FERREDITREBARGRID).
  /// </summary>
  internal class EditRebarGridGroupCommand : ICommand
  {
    private readonly IApplicationWrapper application;
    private readonly IHostApplicationServicesWrapper hostApplicationServices;

    public EditRebarGridGroupCommand(IApplicationWrapper application, IHostApplicationServicesWrapper hostApplicationServices)
    {
      // A null wrapper fails here, at construction, so Execute never receives a null.
      this.application = application ?? throw new ArgumentNullException(nameof(application));
      this.hostApplicationServices = hostApplicationServices ?? throw new ArgumentNullException(nameof(hostApplicationServices));
    }

    public void Execute()
    {
      RebarGridGroup.Edit(application, hostApplicationServices);
    }
  }
}
