/*
 * Command that, when run, draws a circular bar by passing the application wrapper and defaults
 * palette given at construction to CircularBar.Create; both are required and a null one throws.
 */
namespace Vellara.CircularBarServices {
  using System;
  using Vellara.Wrappers.AutoCAD;

  internal class DrawCircularBarCommand : ICommand {
    private IDefaultsPalette defaultsPalette;
    private readonly IApplicationWrapper application;

    public DrawCircularBarCommand(IApplicationWrapper application, IDefaultsPalette defaultsPalette) {
      this.application = application ?? throw new ArgumentNullException(nameof(application));
      this.defaultsPalette = defaultsPalette ?? throw new ArgumentNullException(nameof(defaultsPalette));
    }

    public void Execute() {
      CircularBar.Create(this.application, this.defaultsPalette);
    }
  }
}
