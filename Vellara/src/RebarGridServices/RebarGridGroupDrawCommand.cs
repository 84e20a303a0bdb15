/*
 * Runs the drawing of a new rebar grid group as a command object: the constructor keeps the two
 * AutoCAD wrappers, and Execute hands them to RebarGridGroup.Create.
 */
using System;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
  /// <summary>
  /// Draws a new rebar grid group (FERRREBARGRID).
  /// </summary>
  internal class RebarGridGroupDrawCommand : ICommand
  {
    private readonly IApplicationWrapper application;
    private readonly IHostApplicationServicesWrapper hostApplicationServices;

    public RebarGridGroupDrawCommand(IApplicationWrapper application, IHostApplicationServicesWrapper hostApplicationServices)
    {
      // Null arguments throw ArgumentNullException here, so Execute never receives a null wrapper.
      this.application = application ?? throw new ArgumentNullException(nameof(application));
      this.hostApplicationServices = hostApplicationServices ?? throw new ArgumentNullException(nameof(hostApplicationServices));
    }

    public void Execute()
    {
      RebarGridGroup.Create(application, hostApplicationServices);
    }
  }
}
